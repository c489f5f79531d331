/*
 * Drives the app end to end through the Host test double: each test starts the app and camera,
 * reports Vuforia trackable statuses with Track, advances frames or seconds, then asserts on the
 * resulting scene, logs and files. Builder helpers (Animals, ShootUI, Model, Video) create asset
 * bundle prefabs that tracking later clones under the marker GameObjects. PlayAnimals and Model
 * chain a fixed order: bundle setup, OpenCamera, then tracking. The TZ environment variable is
 * process-wide state: SetHour changes it to fix the local hour, and Dispose puts the captured
 * value back after every test.
 */
using System;
using System.IO;
using System.Linq;
using ArLib;
using Stubs;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Vuforia;
using Xunit;
using Object = UnityEngine.Object;
using Status = Vuforia.TrackableBehaviour.Status;

public class MarkerTests : AppTest
{
    private Scenes.Main main;
    /// <summary>
    /// Read once when the class is first used, before any test's SetHour can change TZ, so Dispose
    /// has the value to restore.
    /// </summary>
    private static readonly string zone = Environment.GetEnvironmentVariable("TZ");

    public override void Dispose()
    {
        Environment.SetEnvironmentVariable("TZ", zone);
        // TimeZoneInfo caches the local zone, so without this the restored TZ would not affect
        // later DateTime.Now reads.
        TimeZoneInfo.ClearCachedData();
        base.Dispose();
    }

    // The device clock's hour, set through the local time zone.
    private static void SetHour(int hour)
    {
        // C# % keeps the dividend's sign, hence adding 24 and taking % again to get 0..23.
        // Example: hour 10 at 14 UTC gives (-4 % 24 + 24) % 24 = 20, which the next line turns
        // into -4.
        int offset = ((hour - DateTime.UtcNow.Hour) % 24 + 24) % 24;
        // Keeps the offset in -11..12 so the zone name stays a valid Etc/GMT zone.
        if (offset > 12) offset -= 24;
        // Etc/GMT names use the inverted POSIX sign, so an offset of -4 is written Etc/GMT+4,
        // which is UTC-4: at 14 UTC the local hour becomes 10.
        Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
        TimeZoneInfo.ClearCachedData();
    }

    /// <summary>
    /// Mono at 1000 Hz with seconds*1000 samples, so the clip lasts exactly the given seconds; e.g.
    /// 3 gives 3000 samples.
    /// </summary>
    private static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false); }

    // An animals mini game bundle: a Player-tagged prefab with the AnimalsManager, an animal
    // standing on the ground, and the mini game's events wired to it the inspector's way.
    private valrito_18_3st Animals(string alias)
    {
        valrito_18_3st animal = null;
        // animal is assigned inside the callback, so the return value is only set if Host.Scene
        // has run it by the time it returns.
        Host.Scene(() =>
        {
            GameObject prefab = Bundle(alias, typeof(AudioSource));
            prefab.tag = "Player";
            var manager = prefab.AddComponent<AnimalsManager>();
            manager.Audio = Scenes.Add<AudioSource>(prefab, "Music");
            manager.Audio.clip = Clip("music", 30);
            // Twelve clips clip0 to clip11; the tests identify the mini game's chosen state and
            // action sounds by these names, e.g. clip6 for Success and clip7 to clip10 for the
            // button actions.
            manager.audioClips = Enumerable.Range(0, 12).Select(i => Clip("clip" + i, 3)).ToArray();
            var events = prefab.AddComponent<GameEventsHelper>();
            // The tests later expect this sprite on ButtonMaster's Image.
            events.buttonOffImg = Scenes.Sprites("jumpOff")[0];
            // The tests find this component again on the clone under the tracked marker, not on
            // this prefab.
            animal = Scenes.Child(prefab, "Animal", typeof(CharacterController), typeof(Animator)).AddComponent<valrito_18_3st>();
            animal.events = events;
            // The ground sits 1.5 units below the animal's local origin.
            Scenes.Child(prefab, "Ground", typeof(BoxCollider)).transform.localPosition = new Vector3(0, -1.5f, 0);
            // Persistent listeners are stored on the event as serialized calls, as the inspector
            // stores them, so they travel with the prefab when it is cloned. This order makes the
            // four buttons give Jump, Walk, Run and Somersault in
            // ButtonsPlayTheirActionUntilTheTimeStateReturns.
            UnityEventTools.AddPersistentListener(events.buttonClick, animal.OnJumpClick);
            UnityEventTools.AddPersistentListener(events.secondButtonClick, animal.OnWalkClick);
            UnityEventTools.AddPersistentListener(events.thirdButtonClick, animal.OnRunClick);
            UnityEventTools.AddPersistentListener(events.fourthButtonClick, animal.OnSomersaultClick);
            UnityEventTools.AddPersistentListener(events.enable, animal.Enable);
            UnityEventTools.AddPersistentListener(events.disable, animal.Disable);
        });
        return animal;
    }

    // The moving-and-shooting UI bundle: four buttons, each mirroring one of four joysticks.
    private void ShootUI(string alias, params string[] buttons)
    {
        Host.Scene(() =>
        {
            GameObject ui = Bundle(alias);
            ui.tag = "ShootUI";
            // Button i is paired with joysticks[i]; the tests look joysticks up by these names
            // through UltimateJoystick.GetJoystick.
            string[] joysticks = { "move", "angle", "thirdJ", "fourthJ" };
            // buttons must hold at least four names or indexing throws; extra names are ignored.
            for (int i = 0; i < 4; i++)
            {
                GameObject button = Scenes.Child(ui, buttons[i], typeof(Image), typeof(Button), typeof(ButtonPositionScript));
                Scenes.Add<Text>(button, "Label");
                var joystick = Scenes.Child(ui, joysticks[i], typeof(RectTransform)).AddComponent<UltimateJoystick>();
                joystick.joystickName = joysticks[i];
                // Each joystick gets its own Size child as its size folder.
                joystick.joystickSizeFolder = Scenes.Add<RectTransform>(joystick.gameObject, "Size");
                button.GetComponent<ButtonPositionScript>().joystic = joystick;
            }
        });
    }

    /// <summary>
    /// GameObject.Find matches only active objects, so a hidden or missing button makes this throw
    /// on GetComponent.
    /// </summary>
    private static Button Button(string name) { return GameObject.Find(name).GetComponent<Button>(); }

    // The main menu with the camera started and its screen open.
    private void OpenCamera()
    {
        main = StartApp();
        Host.StartCamera();
        Host.Run(2);
        // Placement needs this step: BundleWithoutThePrefabOrAClosedCameraScreenPlacesNothing
        // tracks a marker with a valid bundle before the screen is closed and nothing is placed.
        main.menu.CloseScreen();
    }

    /// <summary>
    /// The default ten frames give the handlers time to react to the status before the caller
    /// asserts.
    /// </summary>
    private static void Track(string target, Status status, int frames = 10)
    {
        Host.ReportStatus(target, status);
        Host.Run(frames);
    }

    /// <summary>
    /// Marker objects are looked up by their scene names, e.g. model_3dms, while statuses for that
    /// target are reported as Model_3DMS.
    /// </summary>
    private static GameObject Marker(string name) { return GameObject.Find(name); }

    [Fact]
    public void CameraStartRegistersEachTargetOfTheDatasetWithItsLoader()
    {
        main = StartApp();
        // Must be set before the camera starts so each registered target gets a clone of it.
        main.dynamicMarkers.AugmentationObject = Host.Prefab("Frame");

        Host.StartCamera();
        Host.Run(2);

        TrackableEventHandler[] markers = Object.FindObjectsOfType<TrackableEventHandler>();
        // The dataset yields three targets, and the assertion also fixes the order in which they
        // are found.
        Assert.Equal(new[] { "cover1", "game", "model_3dms" }, markers.Select(m => m.name));
        Assert.All(markers, m => Assert.NotNull(m.GetComponent<TurnOffBehaviour>()));
        // Only model_3dms lacks the plain loader helper; the next line checks that it carries the
        // 3DMS one instead.
        Assert.Equal(new[] { true, true, false }, markers.Select(m => m.GetComponent<MiniGameLoaderHelper>() != null));
        Assert.NotNull(Marker("model_3dms").GetComponent<MiniGameLoader3DMSHelper>());
        Assert.All(markers, m => Assert.Equal("Frame(Clone)", m.transform.GetChild(0).name));

        // Registering again replaces the markers: the count stays three and the first old marker
        // is destroyed. The frame is needed because Unity destroys objects at the end of a frame,
        // and a destroyed object compares as false.
        main.dynamicMarkers.RegisterVuforiaMarkers(true);
        Host.Frame();
        Assert.Equal(3, Object.FindObjectsOfType<TrackableEventHandler>().Length);
        Assert.False(markers[0]);
    }

    [Fact]
    public void MissingDatasetIsFetchedAgainThenRegistered()
    {
        main = StartApp();
        // With the dataset file gone, the camera start must download it again from the content
        // path written below.
        File.Delete(DataFile("ValritoPlus.dat"));
        string again = "data/data/" + Application.identifier + "/ValritoPlus.xml";
        Directory.CreateDirectory(Path.GetDirectoryName(ContentFile(again)));
        File.WriteAllText(ContentFile(again), "DAT2");

        Host.StartCamera();
        Assert.True(main.dynamicMarkers.goImageMarker.activeSelf && main.loader.activeSelf);
        Host.Run(5);

        // The fetched content becomes the dataset file, and its three targets are then registered.
        Assert.Equal("DAT2", File.ReadAllText(DataFile("ValritoPlus.dat")));
        Assert.Equal(3, Object.FindObjectsOfType<TrackableEventHandler>().Length);

        // An XML error flag set by hand; ReloadButton clears it and hides the image marker's
        // second child.
        XmlManager<XmlSetSerialized>.Instance.IsError = true;
        main.dynamicMarkers.ReloadButton();
        Assert.False(main.dynamicMarkers.goImageMarker.transform.GetChild(1).gameObject.activeSelf);
        Assert.False(XmlManager<XmlSetSerialized>.Instance.IsError);
    }

    [Fact]
    public void ExtendedTrackedMarkerShowsItsMiniGameUntilLost()
    {
        // The game marker's prefab, with its Disable wired persistently so losing the marker logs
        // Run Disable.
        GameObject game = Bundle("game", typeof(GameEvents), typeof(PlayTheCover));
        game.GetComponent<PlayTheCover>().events = game.GetComponent<GameEvents>();
        UnityEventTools.AddPersistentListener(game.GetComponent<GameEvents>().disable, game.GetComponent<PlayTheCover>().Disable);
        OpenCamera();

        // EXTENDED_TRACKED counts as found: the prefab is cloned as the marker's first child and
        // the loader and border are hidden.
        Track("game", Status.EXTENDED_TRACKED);

        Assert.Equal("game(Clone)", Marker("game").transform.GetChild(0).name);
        Assert.Equal("game.ios", MarkerManager.Instance.AssetBundleGO.name);
        Assert.False(main.loader.activeSelf || main.menu.border.activeSelf);

        // Losing the marker removes the clone, runs the mini game's Disable and brings the border
        // back.
        Track("game", Status.NOT_FOUND);
        Assert.Equal(0, Marker("game").transform.childCount);
        Assert.Contains("Run Disable", Host.Logs);
        Assert.True(main.menu.border.activeSelf);
        Assert.False(main.loader.activeSelf);
    }

    [Fact]
    public void MarkerWithoutItsBundleOpensTheDownloadOfItsJournal()
    {
        OpenCamera();

        // No bundle exists for this target, so the download popup opens for the journal that holds
        // it.
        Track("Model_3DMS", Status.TRACKED);

        Assert.True(main.downloadPopup.activeSelf);
        Assert.Equal("Journal 2", main.downloadPopup.GetComponent<JournalContainer>().JournalSerialized.name);
        Assert.False(main.loader.activeSelf);
    }

    [Fact]
    public void BundleWithoutThePrefabOrAClosedCameraScreenPlacesNothing()
    {
        Bundle("cover1");
        // A registered bundle whose file exists but holds no game prefab.
        Host.RegisterBundle("game.unity3d", "game.ios");
        File.WriteAllText(DataFile("game.unity3d"), "game");
        main = StartApp();
        Host.StartCamera();
        Host.Run(2);

        // cover1 has a bundle, but the camera screen is still open, so nothing is placed.
        Track("cover1", Status.EXTENDED_TRACKED);
        Assert.Equal(0, Marker("cover1").transform.childCount);
        Assert.False(main.loader.activeSelf);

        main.menu.CloseScreen();
        Track("game", Status.EXTENDED_TRACKED);
        Assert.Equal(0, Marker("game").transform.childCount);
        Assert.False(main.loader.activeSelf || main.downloadPopup.activeSelf);
    }

    private valrito_18_3st PlayAnimals(int hour)
    {
        // The hour is fixed first, before the bundle exists or anything is tracked.
        SetHour(hour);
        Animals("game");
        ShootUI("moveandshotui", "ButtonMaster", "ButtonSecond", "ButtonThird", "ButtonFourth");
        OpenCamera();
        Track("game", Status.EXTENDED_TRACKED);
        // Returns the animal cloned under the game marker, not the prefab built by Animals.
        return Marker("game").GetComponentInChildren<valrito_18_3st>();
    }

    [Fact]
    public void AnimalsMiniGameGetsTheShootUIButtonsJoysticksAndItsEnableEvent()
    {
        PlayAnimals(10);

        Assert.NotNull(AnimalsManager.Instance);
        Assert.Equal("moveandshotui.ios", MarkerManager.Instance.AssetBundleUI.name);
        Assert.True(new[] { "ButtonMaster", "ButtonSecond", "ButtonThird", "ButtonFourth" }.All(b => GameObject.Find(b)));
        Assert.Equal("jumpOff", Button("ButtonMaster").GetComponent<Image>().sprite.name);
        // The first two buttons get opposite sides: ButtonMaster Left, ButtonSecond Right.
        Assert.Equal(ButtonPositionScript.ButtonPositionEnum.Left, Button("ButtonMaster").GetComponent<ButtonPositionScript>().position);
        Assert.Equal(ButtonPositionScript.ButtonPositionEnum.Right, Button("ButtonSecond").GetComponent<ButtonPositionScript>().position);
        Assert.NotNull(UltimateJoystick.GetJoystick("move"));
        // The angle joystick exists but is turned off.
        Assert.False(UltimateJoystick.GetJoystick("angle").gameObject.activeSelf);
        Assert.Contains("Run Enable", Host.Logs);
        Assert.True(UiMessagesScript.message.gameObject.activeSelf);

        // While the animals play, another marker's game that is not an animal is not placed.
        Host.Scene(() => Bundle("cover1"));
        Track("cover1", Status.EXTENDED_TRACKED);
        Assert.Equal(0, Marker("cover1").transform.childCount);
        Assert.False(main.loader.activeSelf);
    }

    /// <summary>
    /// Each row is the hour, the last Animator trigger, the clip index and the day light intensity.
    /// Sleep maps to clip5 at 7 and 21 but clip2 at 15, and light is 0.8 from 8 to 17 but 0 at 7,
    /// 19 and 21.
    /// </summary>
    [Theory]
    [InlineData(7, "Sleep", 5, 0f)]
    [InlineData(8, "Idle", 0, 0.8f)]
    [InlineData(9, "Talk", 1, 0.8f)]
    [InlineData(15, "Sleep", 2, 0.8f)]
    [InlineData(17, "Talk", 3, 0.8f)]
    [InlineData(19, "Idle2", 4, 0f)]
    [InlineData(21, "Sleep", 5, 0f)]
    public void TheHourPicksTheAnimalsStateClipAndLight(int hour, string trigger, int clip, float light)
    {
        valrito_18_3st animal = PlayAnimals(hour);

        // triggers lists each trigger set on the stub Animator in order; Last is the hour's state.
        Assert.Equal(trigger, animal.GetComponent<Animator>().triggers.Last());
        Assert.Equal("clip" + clip, AnimalsManager.Instance.AudioState.clip.name);
        Assert.Equal(light, MarkerManager.Instance.LightDay.intensity);
    }

    [Fact]
    public void ButtonsPlayTheirActionUntilTheTimeStateReturns()
    {
        valrito_18_3st animal = PlayAnimals(10);
        Animator animator = animal.GetComponent<Animator>();
        string[] buttons = { "ButtonMaster", "ButtonSecond", "ButtonThird", "ButtonFourth" };
        // Expected action sounds per button: Jump clip10, Walk clip7, Run clip8, Somersault clip9.
        string[] clips = { "clip10", "clip7", "clip8", "clip9" };

        for (int i = 0; i < 4; i++)
        {
            Button(buttons[i]).onClick.Invoke();
            Assert.Equal(clips[i], AnimalsManager.Instance.AudioState.clip.name);
            // Each click gets 1.5 seconds, six seconds for all four.
            Host.RunSeconds(1.5f);
        }
        // Skip(1) drops the hour's state trigger set when the animal appeared.
        Assert.Equal(new[] { "Jump", "Walk", "Run", "Somersault" }, animator.triggers.Skip(1));
        // Ten counters, one per Stat entry; the four actions each count once at indices 4 to 7.
        Assert.Equal(new[] { 0, 0, 0, 0, 1, 1, 1, 1, 0, 0 }, animal.AnimalsStat);
        Assert.True(AnimalsManager.Instance.Audio.isPlaying);

        // After nine more seconds the hour's state trigger returns and every counter is back to
        // zero.
        Host.RunSeconds(9);
        Assert.Equal("Talk", animator.triggers.Last());
        Assert.All(animal.AnimalsStat, count => Assert.Equal(0, count));
    }

    [Fact]
    public void AnyButtonAtASleepHourGivesSuccess()
    {
        // Hour 23 is a sleep hour, so any button, here the third, gives Success with clip6.
        valrito_18_3st animal = PlayAnimals(23);

        Button("ButtonThird").onClick.Invoke();

        Assert.Equal("Success", animal.GetComponent<Animator>().triggers.Last());
        Assert.Equal("clip6", AnimalsManager.Instance.AudioState.clip.name);
        Assert.Equal(1, animal.AnimalsStat[(int)Stat.Success]);
    }

    [Fact]
    public void LosingOneAnimalUnwiresItAndTheOthersGetFailure()
    {
        PlayAnimals(10);
        // A second animal bundle on cover1, which is placed, unlike the non-animal cover1 while
        // the animals play.
        Animals("cover1");
        Track("cover1", Status.EXTENDED_TRACKED);
        Host.Run(2);
        valrito_18_3st other = Marker("cover1").GetComponentInChildren<valrito_18_3st>();

        // Losing the first animal should leave the second one alone apart from a Failure trigger
        // within a second.
        Track("game", Status.NOT_FOUND);
        Host.RunSeconds(1);

        Assert.Equal("Failure", other.GetComponent<Animator>().triggers.Last());
        Assert.Equal(0, Marker("game").transform.childCount);
        int triggers = other.GetComponent<Animator>().triggers.Count;
        // The buttons now drive only the remaining animal: one click adds exactly one trigger to
        // it.
        Button("ButtonMaster").onClick.Invoke();
        Assert.Equal(triggers + 1, other.GetComponent<Animator>().triggers.Count);
    }

    private GameObject Model()
    {
        GameObject model = null;
        Host.Scene(() =>
        {
            model = Bundle("model_3dms");
            // This name is expected as the ShootUI label once the model is tracked.
            model.AddComponent<MarkerHelper>().NameMarker = "Robot";
            // The Body child starts tilted 10 degrees about X; the turn-angle test overrides it.
            Scenes.Child(model, "Body", typeof(MeshRenderer)).transform.localRotation = Quaternion.Euler(10, 0, 0);
        });
        ShootUI("moveandshotui_3dms", "Button1", "Button2", "Button3", "Button4");
        OpenCamera();
        Track("Model_3DMS", Status.TRACKED);
        // The placed model is the one MarkerManager holds as StabilizationGO, not the bundle
        // prefab.
        return MarkerManager.Instance.StabilizationGO;
    }

    [Fact]
    public void LostModelStaysBeforeTheCameraToBeTurnedZoomedReturnedAndDeleted()
    {
        GameObject model = Model();
        Assert.Same(Marker("model_3dms").transform, model.transform.parent);
        Assert.Equal("Robot", GameObject.FindGameObjectWithTag("ShootUI").GetComponentInChildren<Text>(true).text);

        // Unity's Vector3 == is an approximate comparison, so the scale check survives float noise
        // after reparenting.
        Vector3 size = model.transform.lossyScale;
        // Once lost, the model moves under the camera with its world scale kept and the delete
        // button shown; within two seconds it rests at local z 1000.
        Track("Model_3DMS", Status.NOT_FOUND);
        Assert.Same(Camera.main.transform, model.transform.parent);
        Assert.True(size == model.transform.lossyScale);
        Assert.True(main.markers.UiDeleteGO.activeSelf);
        Host.RunSeconds(2);
        Assert.True(new Vector3(0, 0, 1000) == model.transform.localPosition);

        // One finger drag rotates: a delta of (10, 500) gives local Euler angles (20, 350, 0).
        // Strings are compared, so tiny float differences hidden by the printed rounding don't
        // fail the check.
        Host.Touch(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(10, 500) });
        Host.Frame();
        Assert.Equal(new Vector3(20, 350, 0).ToString(), model.transform.localEulerAngles.ToString());
        // Two touches move the model along z: from 1000, this pair moves it to 5500 and the next
        // pair brings it back to 500.
        Host.Touch(new Touch { deltaPosition = new Vector2(-5000, 0) }, new Touch { position = new Vector2(100, 0) });
        Host.Frame();
        Assert.Equal(5500, model.transform.localPosition.z);
        Host.Touch(new Touch(), new Touch { position = new Vector2(10000, 0), deltaPosition = new Vector2(10000, 0) });
        Host.Frame();
        Assert.Equal(500, model.transform.localPosition.z);

        // Tracking again returns the model to the marker at its local origin.
        Track("Model_3DMS", Status.TRACKED);
        Assert.Same(Marker("model_3dms").transform, model.transform.parent);
        Assert.True(Vector3.zero == model.transform.localPosition);

        Track("Model_3DMS", Status.NOT_FOUND);
        // The delete button destroys the model, the ShootUI and both bundles; the frame lets Unity
        // finish the destroy.
        main.markers.UiDeleteGO.GetComponent<Button>().onClick.Invoke();
        Host.Frame();
        Assert.False(model);
        Assert.Null(GameObject.FindGameObjectWithTag("ShootUI"));
        Assert.False(MarkerManager.Instance.AssetBundleGO || MarkerManager.Instance.AssetBundleUI);
        Assert.True(main.menu.border.activeSelf);
    }

    // A body already at the turn angle sets the turn flag on the way; the model still arrives.
    [Fact]
    public void ModelWhoseBodyFacesTheTurnAngleStillArrivesBeforeTheCameraAndBack()
    {
        GameObject model = Model();
        // Face the body toward the turn angle before losing the marker.
        model.transform.GetChild(0).localRotation = Quaternion.Euler(0, 180, 0);
        Track("Model_3DMS", Status.NOT_FOUND);
        Host.RunSeconds(2);
        Assert.True(new Vector3(0, 0, 1000) == model.transform.localPosition);

        Track("Model_3DMS", Status.TRACKED);
        Host.RunSeconds(2);
        Assert.True(Vector3.zero == model.transform.localPosition);
    }

    [Fact]
    public void BackToMenuDropsALostModel()
    {
        GameObject model = Model();
        Track("Model_3DMS", Status.NOT_FOUND);

        // Going back to the menu while the model sits before the camera destroys it and hides the
        // delete button.
        main.menu.BackToMenu();
        Host.Frame();

        Assert.False(model);
        Assert.False(main.markers.UiDeleteGO.activeSelf);
    }

    [Fact]
    public void GifOverlayShowsItsMeshAndSoundAfterItsDelayAndRepeatsTheSound()
    {
        Host.Scene(() =>
        {
            GameObject cover = Bundle("cover1", typeof(PlayTheGif));
            GameObject render = Scenes.Child(cover, "Render", typeof(MeshRenderer), typeof(AudioSource));
            // The render starts hidden; the overlay must switch it on after its delay.
            render.GetComponent<MeshRenderer>().enabled = false;
            render.GetComponent<AudioSource>().clip = Clip("song", 1);
            cover.GetComponent<PlayTheGif>().ObgectRender = render;
        });
        OpenCamera();
        Track("cover1", Status.EXTENDED_TRACKED);
        PlayTheGif gif = Marker("cover1").GetComponentInChildren<PlayTheGif>();
        AudioSource sound = gif.GetComponentInChildren<AudioSource>();

        // Still hidden and silent at 1.2 seconds, shown and playing by 1.8 seconds.
        Host.RunSeconds(1.2f);
        Assert.False(gif.GetComponentInChildren<MeshRenderer>().enabled || sound.isPlaying);
        Host.RunSeconds(0.6f);
        Assert.True(gif.GetComponentInChildren<MeshRenderer>().enabled && sound.isPlaying);
        Host.RunSeconds(3);
        // plays counts starts of the one second sound: two by 4.8 seconds after tracking.
        Assert.Equal(2, sound.plays);
    }

    private PlayTheVideo Video(bool volumeStart = false)
    {
        Host.Scene(() =>
        {
            GameObject cover = Bundle("cover1", typeof(MeshRenderer), typeof(AudioSource), typeof(VideoPlayer), typeof(PlayTheVideo));
            cover.GetComponent<AudioSource>().clip = Clip("song", 1);
            // isVolumeStart makes the sound start with the overlay; the missing-file test checks
            // it is stopped again.
            cover.GetComponent<PlayTheVideo>().isVolumeStart = volumeStart;
        });
        OpenCamera();
        Track("cover1", Status.EXTENDED_TRACKED);
        return Marker("cover1").GetComponentInChildren<PlayTheVideo>();
    }

    [Fact]
    public void VideoOverlayPlaysTheVideoSavedForItsMarker()
    {
        // A video saved in the data folder under the marker's name is what the overlay plays.
        File.WriteAllText(DataFile("cover1.mp4"), "MP4");

        PlayTheVideo video = Video();

        Assert.Equal(DataFile("cover1.mp4"), video.GetComponent<VideoPlayer>().url);
        Assert.True(video.GetComponent<VideoPlayer>().isPlaying && video.GetComponent<MeshRenderer>().enabled);
        Assert.False(main.loader.activeSelf);
        Assert.True(video.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void VideoOverlayWithoutItsFileHidesAndRaisesTheInternetPopup()
    {
        PlayTheVideo video = Video(true);

        Assert.False(video.GetComponent<MeshRenderer>().enabled);
        // Without the file, the renderer hides and the message popup opens on its first panel.
        Assert.True(main.popupMessage.activeSelf && main.popups.panelMessage[0].activeSelf);
        // The sound that started with the video stays stopped.
        Host.RunSeconds(2.5f);
        Assert.False(video.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void OverlaysShowTheStartMessageOnEnableAndTheFinishMessageOnDisable()
    {
        main = StartApp();
        GameEvents events = null;
        (Action enable, Action disable)[] overlays = null;
        Host.Scene(() =>
        {
            // One object carries all three overlay kinds, sharing a single GameEvents, so each is
            // checked against the same events.
            GameObject overlay = new GameObject("Overlay", typeof(AudioSource), typeof(VideoPlayer), typeof(MeshRenderer));
            events = overlay.AddComponent<GameEvents>();
            overlay.GetComponent<AudioSource>().clip = Clip("song", 1);
            var gif = overlay.AddComponent<PlayTheGif>();
            gif.ObgectRender = overlay;
            var video = overlay.AddComponent<PlayTheVideo>();
            var cover = overlay.AddComponent<PlayTheCover>();
            gif.events = video.events = cover.events = events;
            overlays = new (Action, Action)[] { (gif.Enable, gif.Disable), (video.Enable, video.Disable), (cover.Enable, cover.Disable) };
            overlay.transform.SetParent(main.camera.transform);
        });
        // Routes the shared events' messages to UiMessagesScript so the OK button can be
        // inspected.
        events.SetMessageAction(UiMessagesScript.ShowMessage);
        Host.Frame();
        Assert.Equal(0.8f, MarkerManager.Instance.LightDay.intensity);

        foreach (var overlay in overlays)
        {
            // Reset before each overlay so its assertions can't pass on the message or border left
            // by the previous one.
            UiMessagesScript.CloseMessage();
            main.menu.border.SetActive(true);
            overlay.enable();
            Assert.True(UiMessagesScript.message.gameObject.activeSelf && UiMessagesScript.buttonOk.gameObject.activeSelf);
            // Enabling points the OK button at the events' start event; disabling, below, switches
            // it to the finish event.
            Assert.Same(events.ManualStartButton, UiMessagesScript.buttonOk.onClick);
            Assert.False(main.menu.border.activeSelf);
            // While an overlay is shown, Vuforia is held to one image target at a time.
            Assert.Equal(1, VuforiaUnity.hints[VuforiaUnity.VuforiaHint.HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS]);
            overlay.disable();
            Assert.Same(events.ManualFinishButton, UiMessagesScript.buttonOk.onClick);
        }
        events.CloseMessage();
    }

    [Fact]
    public void PhotoIsSavedAsAJpegOfTheScreenAndShared()
    {
        main = StartApp();
        // A 64 by 48 screen, so the saved JPEG's size can be checked below.
        Host.SetScreen(64, 48);
        ShareHelper share = null;
        Host.Scene(() =>
        {
            share = new GameObject("Share", typeof(ScreenShare)).AddComponent<ShareHelper>();
            share.GetComponent<ScreenShare>().shareText = "Look!";
            share.ButtonBack = Scenes.Child(null, "Back");
            share.ButtonShare = Scenes.Child(null, "ShareButton");
            share.ButtonClose = Scenes.Child(null, "Close");
            share.Share = Scenes.Child(null, "ShareMenu");
            share.LogFenvinor = Scenes.Child(null, "Logo");
            share.ScreenImage = Scenes.Child(null, "Screen", typeof(RawImage));
        });
        Host.Frame();

        // The back button and share menu are hidden for the capture; three frames later the file
        // exists.
        share.SetScreen();
        Assert.False(share.ButtonBack.activeSelf || share.Share.activeSelf);
        Host.Run(3);

        byte[] jpeg = File.ReadAllBytes(DataFile("shoot.jpg"));
        // Every JPEG starts with the SOI bytes FF D8 and ends with EOI FF D9.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
        Assert.Equal(new byte[] { 0xFF, 0xD9 }, jpeg.Skip(jpeg.Length - 2));
        // FF C0 starts the baseline frame header: two length bytes and one precision byte, then
        // height and width as big-endian 16-bit values, so 48 and 64 sit at offsets 5 to 8.
        int frame = Enumerable.Range(0, jpeg.Length - 1).First(i => jpeg[i] == 0xFF && jpeg[i + 1] == 0xC0);
        Assert.Equal(new byte[] { 0, 48, 0, 64 }, jpeg.Skip(frame + 5).Take(4));
        Assert.Equal(64, share.ScreenImage.GetComponent<RawImage>().texture.width);
        Assert.True(share.ScreenImage.activeSelf && share.ButtonShare.activeSelf && share.LogFenvinor.activeSelf);
        // The camera background is hidden while the shot is previewed; sharing shows it again.
        Assert.False(GameObject.Find("BackgroundPlane").GetComponent<MeshRenderer>().enabled);

        share.GetComponent<ScreenShare>().SharePhoto();
        Host.Run(2);
        // Exactly one startActivity log, an Android send intent carrying the saved file's URI and
        // the share text.
        string intent = Host.Logs.Single(l => l.StartsWith("startActivity"));
        Assert.Contains("ACTION_SEND", intent);
        Assert.Contains("file://" + DataFile("shoot.jpg"), intent);
        Assert.Contains("Look!", intent);
        Assert.True(share.ButtonBack.activeSelf && share.Share.activeSelf);
        Assert.False(share.ScreenImage.activeSelf || share.LogFenvinor.activeSelf);
        Assert.True(GameObject.Find("BackgroundPlane").GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void CameraFocusIsContinuousAfterStartResumeAndATriggeredFocus()
    {
        Host.Scene(() =>
        {
            new GameObject("Focus").AddComponent<Autofocus>();
            // The macro mode takes effect on the first frame, before the camera starts.
            new GameObject("Macro").AddComponent<VuforiaFocusMode>().focusMode = CameraDevice.FocusMode.FOCUS_MODE_MACRO;
        });
        Host.Frame();
        Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_MACRO, CameraDevice.Instance.focusMode);

        Host.StartCamera();
        Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.focusMode);
        // A triggered focus lasts about a second, then continuous autofocus returns.
        Object.FindObjectsOfType<Autofocus>()[0].TriggerAutoFocus();
        Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_TRIGGERAUTO, CameraDevice.Instance.focusMode);
        Host.RunSeconds(1.1f);
        Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.focusMode);

        CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_NORMAL);
        // Pausing leaves the mode alone; resuming sets continuous autofocus again.
        Host.PauseCamera(true);
        Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_NORMAL, CameraDevice.Instance.focusMode);
        Host.PauseCamera(false);
        Assert.Equal(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO, CameraDevice.Instance.focusMode);
    }

    [Fact]
    public void MarkerPanelsShowOnceAndNotMagnetOnlyAfterStatistics()
    {
        main = StartApp();
        MarkerManager markers = main.markers;
        Animator instruction = markers.InstructionMarker.GetComponent<Animator>();
        Animator magnet = markers.MagnetNotPanel.GetComponent<Animator>();

        // Before statistics were shown, the magnet panel gets no triggers, and this pair of calls
        // leaves four instruction triggers.
        markers.ShowAndHideNotmagnet();
        markers.ShowAndHideInstructionMarker();
        Host.RunSeconds(3.1f);
        Assert.Equal(new[] { "Show", "Hide", "Show", "Hide" }, instruction.triggers);
        Assert.Equal("Вращай", markers.InstructionMarker.GetComponentInChildren<Text>(true).text);
        Assert.False(markers.InstructionMarker.activeSelf);
        Assert.Empty(magnet.triggers);

        markers.ShowAndHideStatisticsMarker();
        Host.RunSeconds(3);
        // Statistics show only once: the second call adds no triggers, nor does this instruction
        // call.
        markers.ShowAndHideStatisticsMarker();
        markers.ShowAndHideInstructionMarker();
        Host.RunSeconds(3);
        Assert.Equal(new[] { "Show", "Hide" }, markers.StatisticsPanel.GetComponent<Animator>().triggers);
        Assert.Equal(4, instruction.triggers.Count);

        markers.ShowAndHideNotmagnet();
        // After statistics the magnet panel shows: two quick calls give one Show and Hide, and a
        // call after it hid adds one more trigger.
        markers.ShowAndHideNotmagnet();
        Host.RunSeconds(2);
        Assert.Equal(new[] { "Show", "Hide" }, magnet.triggers);
        markers.ShowAndHideNotmagnet();
        Assert.Equal(3, magnet.triggers.Count);
    }
}
