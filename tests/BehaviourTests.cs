using System;
using System.Linq;
using ArLib;
using ArLib.ARSetup;
using Stubs;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;
using Xunit;

// The behaviours that mini-game prefabs and the scenes hold, each on its own GameObject.
public class BehaviourTests : AppTest
{
    /// <summary>
    /// Adds an AudioSource under parent through Scenes.Add and gives it a one-second mono clip,
    /// 44100 samples at 44100 Hz, so isPlaying and volume can be checked.
    /// </summary>
    private static AudioSource Sound(GameObject parent, string name)
    {
        AudioSource source = Scenes.Add<AudioSource>(parent, name);
        source.clip = AudioClip.Create(name, 44100, 1, 44100, false);
        return source;
    }

    /// <summary>
    /// Passes when the two vectors are less than 0.001 apart. Results of rotation math can differ
    /// from the exact value by float rounding, so an equality check would fail on them. The failure
    /// message shows both vectors.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
    }

    // A target of the sample marker database, as Vuforia makes it once the dataset is active.
    private GameObject Marker(string name)
    {
        ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        DataSet set = tracker.CreateDataSet();
        // Load succeeds only because the copied content holds the .dat beside the XML. The stub
        // ignores the storage type.
        Assert.True(set.Load(ContentFile("files/markers/ValritoPlus.xml"), VuforiaUnity.StorageType.STORAGE_ABSOLUTE));
        // Each call makes and activates a new dataset, and activation creates one object per
        // target. A second Marker call in the same test would therefore leave two objects with the
        // same TrackableName for First to choose between.
        tracker.ActivateDataSet(set);
        return UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>().First(t => t.TrackableName == name).gameObject;
    }

    [Fact]
    public void ModelTurnsSpeedsUpBrakesAndArrivesThenGoesBackAndForthWhenLooping()
    {
        MoveModelScript model = null;
        Animator body = null;
        Host.Scene(() =>
        {
            model = new GameObject("Tank").AddComponent<MoveModelScript>();
            model.loop = false;
            model.acseleration = 2f;
            model.tormozAcseleration = -2f;
            body = Scenes.Add<Animator>(model.gameObject, "Body");
            model.flag = new GameObject("Flag");
            model.sound = model.gameObject.AddComponent<MoveSoundManager>();
            model.sound.moveSound = Sound(model.gameObject, "Move");
            model.sound.waitSound = Sound(model.gameObject, "Wait");
        });
        // After 1.1 s with no MoveTo call the model must not report itself as moving.
        Host.RunSeconds(1.1f);
        Assert.False(model.IsMoving);

        var far = new Vector3(0, 0, 2);
        // The target lies 2 units along +z. The move sound has to start at the moment of the call,
        // before any frame runs.
        model.MoveTo(far);
        Assert.True(model.sound.moveSound.isPlaying);
        // For the whole first second the model stays at the origin while its yaw reaches 270
        // degrees (checked to 2 decimal places), so it turns in place before setting off.
        Host.RunSeconds(1f);
        Assert.Equal(Vector3.zero, model.transform.position);
        Assert.Equal(270f, model.transform.eulerAngles.y, 2);
        // braked is worked out before top is raised, so it becomes true only when a frame's speed
        // falls below the highest speed of an earlier frame. The loop ends when the position
        // equals far exactly, with 500 as the RunUntil limit.
        float top = 0;
        bool braked = false;
        Assert.True(Host.RunUntil(() =>
        {
            braked |= model.currSpeed < top;
            top = Math.Max(top, model.currSpeed);
            return model.transform.position == far;
        }, 500));
        // The speed went above 0.5 and then dropped again before arrival, which shows both
        // acceleration and braking.
        Assert.True(top > 0.5f && braked);
        // On arrival the body's animator is in the "loop" state and the flag object is hidden.
        Assert.Equal("loop", body.state);
        Assert.False(model.flag.activeSelf);
        // About a second after arrival the model counts as stopped, the wait sound is at full
        // volume and the move sound has stopped.
        Host.RunSeconds(1.1f);
        Assert.False(model.IsMoving);
        Assert.Equal(1f, model.sound.waitSound.volume);
        Assert.False(model.sound.moveSound.isPlaying);

        // With loop on, the model turns to yaw 90 for the trip back to the origin. It then turns
        // back to 270 and heads for far again without another MoveTo call, and it is still moving
        // at the end.
        model.loop = true;
        model.MoveTo(Vector3.zero);
        Host.RunSeconds(1f);
        Assert.Equal(90f, model.transform.eulerAngles.y, 2);
        Assert.True(Host.RunUntil(() => model.transform.position == Vector3.zero, 500));
        Host.RunSeconds(1f);
        Assert.Equal(270f, model.transform.eulerAngles.y, 2);
        Assert.True(Host.RunUntil(() => model.transform.position == far, 500));
        Assert.True(model.IsMoving);
    }

    [Fact]
    public void GunAngleTakesTheSideOfTheDirectionAndTowerAndGunTurnToItOverASecond()
    {
        SetGunAngle aim = null;
        // Builds a RotateAroundScript child that turns about its own object on the given axis.
        Func<GameObject, string, Vector3, RotateAroundScript> turner = (parent, name, axis) =>
        {
            RotateAroundScript r = Scenes.Add<RotateAroundScript>(parent, name);
            r.center = r.gameObject;
            r.axis = axis;
            return r;
        };
        Host.Scene(() =>
        {
            aim = new GameObject("Tank").AddComponent<SetGunAngle>();
            aim.tower = turner(aim.gameObject, "Tower", Vector3.up);
            // The gun is a child of the tower and turns about the tower on the x axis. It starts
            // one unit forward of the tower, so turning it moves it along a circle of radius 1.
            aim.gun = turner(aim.tower.gameObject, "Gun", Vector3.right);
            aim.gun.center = aim.tower.gameObject;
            aim.gun.transform.localPosition = Vector3.forward;
        });
        // The two directions differ only in the sign of z, and only the x of the result changes
        // sign: (45, 45) against (-45, 45).
        Near(new Vector3(45, 45), aim.GetGunAngle(new Vector3(1, 1, 1)));
        Near(new Vector3(-45, 45), aim.GetGunAngle(new Vector3(1, 1, -1)));

        // A first frame runs before Rotate so the behaviours have started before the turn is asked
        // for.
        Host.Frame();
        aim.Rotate(new Vector3(90, 30));
        // The argument's y (90) goes to the tower. Half a second in, the tower is at yaw 45, half
        // of 90, and still turning.
        Host.RunSeconds(0.5f);
        Assert.True(aim.TowerRotationInProcess);
        Assert.Equal(45f, aim.tower.transform.localEulerAngles.y, 2);
        // After 1.1 s in all, both turns have ended: the tower is at local Euler(0, 90, 0) and the
        // gun at Euler(30, 0, 0), taken from the argument's x.
        Host.RunSeconds(0.6f);
        Assert.False(aim.TowerRotationInProcess || aim.GunRotationInProcess);
        Assert.True(aim.tower.transform.localRotation == Quaternion.Euler(0, 90, 0));
        Assert.True(aim.gun.transform.localRotation == Quaternion.Euler(30, 0, 0));
        // The gun turns about the tower: it keeps its distance and ends where the angle puts it.
        Near(Quaternion.Euler(30, 0, 0) * Vector3.forward, aim.gun.transform.localPosition);
    }

    [Fact]
    public void BarrelCountsOnlyItsFirstExplosionUntilReset()
    {
        BarrelScript barrel = null;
        MeshFilter mesh = null;
        Host.Scene(() =>
        {
            barrel = new GameObject("Barrel", typeof(MeshRenderer)).AddComponent<BarrelScript>();
            barrel.gameObject.AddComponent<AudioSource>().clip = AudioClip.Create("boom", 100, 1, 100, false);
            mesh = Scenes.Add<MeshFilter>(barrel.gameObject, "Body");
            mesh.mesh = new Mesh();
        });
        // The mesh is read after the first frame so the test holds the instance the barrel had at
        // start.
        Host.Frame();
        Mesh whole = mesh.mesh;
        Renderer look = barrel.GetComponent<Renderer>();

        Assert.Equal(1, barrel.Explose());
        // The mesh is swapped before the second call to show that ResetBarrel restores the
        // instance the barrel had at start rather than keeping the current one.
        mesh.mesh = new Mesh();
        // A second explosion counts 0. The renderer turns black, and the sound has played once in
        // total.
        Assert.Equal(0, barrel.Explose());
        Assert.Equal(Color.black, look.material.color);
        Assert.Equal(1, barrel.GetComponent<AudioSource>().plays);

        // After the reset the original mesh and the white colour are back, and the next explosion
        // counts 1 again.
        barrel.ResetBarrel();
        Assert.Same(whole, mesh.mesh);
        Assert.Equal(Color.white, look.material.color);
        Assert.Equal(1, barrel.Explose());
    }

    [Fact]
    public void RagdollStaysFrozenUntilActivatedByMessage()
    {
        ActivateRagdoll doll = null;
        Rigidbody arm = null;
        Host.Scene(() =>
        {
            doll = new GameObject("Soldier", typeof(Animator)).AddComponent<ActivateRagdoll>();
            arm = Scenes.Add<Rigidbody>(doll.gameObject, "Arm");
            arm.velocity = Vector3.one;
        });
        // After the first frame, a child Rigidbody is kinematic and without gravity, so the
        // ragdoll stays frozen.
        Host.Frame();
        Assert.True(arm.isKinematic);
        Assert.False(arm.useGravity);

        // The method is reached through SendMessage by name. Afterwards the animator is off,
        // physics and gravity are on, and the velocity of one set in setup is zero, which proves
        // it was cleared.
        doll.gameObject.SendMessage("ActivateDoll");
        Assert.False(doll.GetComponent<Animator>().enabled);
        Assert.False(arm.isKinematic);
        Assert.True(arm.useGravity);
        Assert.Equal(Vector3.zero, arm.velocity);
    }

    [Fact]
    public void LoopAnimationRestartsOnceWithItsClipAndRandomSoundPicksFromItsClips()
    {
        ChangeAnimation change = null;
        RandomSoundScript random = null;
        Host.Scene(() =>
        {
            change = new GameObject("Dog", typeof(Animator), typeof(AudioSource)).AddComponent<ChangeAnimation>();
            change.loopClip = AudioClip.Create("bark", 100, 1, 100, false);
            random = new GameObject("Cat").AddComponent<RandomSoundScript>();
            random.objectAudio = Sound(random.gameObject, "Meow");
            random.audioClip = new[] { AudioClip.Create("a", 100, 1, 100, false), AudioClip.Create("b", 100, 1, 100, false) };
        });
        // Three frames after LoopAnimation the animator is in "loop", and the AudioSource's plays
        // counter shows the clip was started exactly once.
        change.LoopAnimation();
        Host.Run(3);
        Assert.Equal("loop", change.GetComponent<Animator>().state);
        Assert.Equal(1, change.GetComponent<AudioSource>().plays);

        AudioClip own = random.objectAudio.clip;
        // With OnRandomSound off, PlayRandomAudio leaves the source's own clip in place.
        random.PlayRandomAudio();
        Assert.Same(own, random.objectAudio.clip);
        // With OnRandomSound on, the source gets one of the two clips in audioClip and starts
        // playing.
        random.OnRandomSound = true;
        random.PlayRandomAudio();
        Assert.Contains(random.objectAudio.clip, random.audioClip);
        Assert.True(random.objectAudio.isPlaying);
    }

    [Fact]
    public void SimpleMoveDropsFromZeroToItsLimitOnceShown()
    {
        SimpleMove mover = null;
        Host.Scene(() =>
        {
            mover = new GameObject("Fish", typeof(MeshRenderer)).AddComponent<SimpleMove>();
            mover.transform.position = new Vector3(1, 5, 0);
            mover.GetComponent<MeshRenderer>().enabled = false;
        });
        // While the renderer is hidden, a full second leaves the object at y = 5.
        Host.RunSeconds(1);
        Assert.Equal(5f, mover.transform.position.y);

        // The first frame after the renderer is shown puts y at -0.02, just under zero rather than
        // just under 5, with x unchanged at 1.
        mover.GetComponent<MeshRenderer>().enabled = true;
        Host.Frame();
        Near(new Vector3(1, -0.02f, 0), mover.transform.position);
        // Twelve seconds later y lies between -10.03 and -10, so the fall stops at about -10.
        Host.RunSeconds(12);
        Assert.InRange(mover.transform.position.y, -10.03f, -10f);
    }

    [Fact]
    public void ColourScriptTintsBlueAtStartThenRedOrGreen()
    {
        RC_Change_Color paint = null, bare = null;
        Host.Scene(() =>
        {
            paint = new GameObject("Car", typeof(MeshRenderer)).AddComponent<RC_Change_Color>();
            bare = new GameObject("Empty").AddComponent<RC_Change_Color>();
        });
        Host.Frame();
        Material material = paint.GetComponent<MeshRenderer>().material;
        // Color32 channels are bytes, and the cast to Color divides them by 255 (150 becomes about
        // 0.588) so they compare with material.color. The blue tint is set by the first frame,
        // before any colour call.
        Assert.Equal((Color)new Color32(150, 150, 255, 255), material.color);
        paint.ColorRed();
        Assert.Equal((Color)new Color32(255, 150, 150, 255), material.color);
        paint.ColorGreen();
        Assert.Equal((Color)new Color32(150, 255, 150, 255), material.color);
        // The object with no renderer must accept ColorRed without throwing. The test fails on any
        // exception here.
        bare.ColorRed();
    }

    [Fact]
    public void BillboardLiesFacingTheMainCameraWhereverItTurns()
    {
        Camera cam = null;
        CameraFacingBillboard board = null;
        Host.Scene(() =>
        {
            // The MainCamera tag lets the billboard find this camera as the main camera. A
            // rotation of Euler(20, 90, 0) makes the check work on a tilted, turned view.
            cam = new GameObject("ARCamera", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
            cam.transform.rotation = Quaternion.Euler(20, 90, 0);
            board = new GameObject("Sign").AddComponent<CameraFacingBillboard>();
        });
        // After one frame the sign's up points opposite the camera's forward and its right matches
        // the camera's right, so the sign lies with its face toward the camera.
        Host.Frame();
        Near(-cam.transform.forward, board.transform.up);
        Near(cam.transform.right, board.transform.right);
    }

    [Fact]
    public void ActivatorTurnsAnObjectOnAndOff()
    {
        ActivatorForPlaymaker activator = null;
        GameObject target = null;
        Host.Scene(() =>
        {
            activator = new GameObject("Activator").AddComponent<ActivatorForPlaymaker>();
            target = new GameObject("Target");
        });
        // Deactivating and then activating through the behaviour changes the target's own active
        // flag both ways.
        activator.DeactivateObject(target);
        Assert.False(target.activeSelf);
        activator.ActivateObject(target);
        Assert.True(target.activeSelf);
    }

    [Fact]
    public void AnimalJumpsAndLandsBackOnTheGroundThenIdles()
    {
        JumpAnimalsUp jump = null;
        Host.Scene(() =>
        {
            // The box is centred at y = -0.5 with height 1, so its top face is at y = 0. The scale
            // of 1000 makes it wide enough that the hare cannot fall past its edge.
            GameObject ground = new GameObject("Ground", typeof(BoxCollider));
            ground.transform.position = new Vector3(0, -0.5f, 0);
            ground.transform.localScale = new Vector3(1000, 1, 1000);
            jump = new GameObject("Hare", typeof(Animator), typeof(CharacterController)).AddComponent<JumpAnimalsUp>();
            // The controller's centre is raised by 1, so its base rests at the object's origin.
            jump.GetComponent<CharacterController>().center = new Vector3(0, 1, 0);
        });
        Host.Frame();
        jump.OnReadyJump();
        jump.OnJump();
        float top = 0;
        // Tracks the highest y until the behaviour turns itself off, with 300 as the RunUntil
        // limit.
        Assert.True(Host.RunUntil(() => { top = Math.Max(top, jump.transform.position.y); return !jump.enabled; }, 300));
        Assert.True(top > 500);
        // The hare reached above 500, came back to y = 0 (to 3 decimals), and "Idle" was the only
        // trigger set.
        Assert.Equal(0f, jump.transform.position.y, 3);
        Assert.Equal(new[] { "Idle" }, jump.GetComponent<Animator>().triggers);
    }

    [Fact]
    public void AnimalTurnsNinetyDegreesOnlyOnce()
    {
        RotateAnimals turn = null;
        Host.Scene(() => turn = new GameObject("Cow").AddComponent<RotateAnimals>());
        turn.Rotate();
        // Half a second in, the yaw is 50 degrees (to 1 decimal).
        Host.RunSeconds(0.5f);
        Assert.Equal(50f, turn.transform.eulerAngles.y, 1);
        Host.RunSeconds(1.5f);
        // The second Rotate comes after the first turn has ended at 90. Two more seconds still
        // leave the yaw at 90, so the second call adds no turn.
        turn.Rotate();
        Host.RunSeconds(2);
        Assert.Equal(90f, turn.transform.eulerAngles.y, 2);
    }

    [Fact]
    public void ClickIsAMouseReleaseOrAnEndedTouchAtItsPoint()
    {
        MouseClick click = null;
        Host.Scene(() => click = new GameObject("Input").AddComponent<MouseClick>());
        // With no input there is no click, and the point is zero.
        Assert.False(click.GetClick());
        Assert.Equal(Vector3.zero, click.GetClickPoint());
        // A mouse release gives a click at its point, with the same x, y and a z of 0.
        Host.MouseUp(new Vector3(10, 20, 0));
        Assert.True(click.GetClick());
        Assert.Equal(new Vector3(10, 20, 0), click.GetClickPoint());
        // A frame passes so the mouse release from the step before is no longer seen.
        Host.Frame();
        // Of two touches, only the one whose phase is Ended counts. The point comes from that
        // touch, (30, 40), with z 0.
        Host.Touch(new Touch { phase = TouchPhase.Moved, position = new Vector2(1, 1) }, new Touch { phase = TouchPhase.Ended, position = new Vector2(30, 40) });
        Assert.True(click.GetClick());
        Assert.Equal(new Vector3(30, 40, 0), click.GetClickPoint());
    }

    [Fact]
    public void GameButtonsMirrorTheJoystickAndSwapSpritesWithTheirEvents()
    {
        UltimateJoystick stick = null;
        ButtonPositionScript left = null, right = null;
        ButtonPositionScript_3dms model = null;
        Host.Scene(() =>
        {
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform));
            stick = Scenes.Child(canvas, "Joystick", typeof(RectTransform)).AddComponent<UltimateJoystick>();
            stick.joystickSizeFolder = Scenes.Child(stick.gameObject, "Size", typeof(RectTransform)).GetComponent<RectTransform>();
            // The joystick's size folder is 200 by 200 and its anchored position is (120, 80). The
            // buttons check themselves against these values.
            stick.joystickSizeFolder.sizeDelta = new Vector2(200, 200);
            ((RectTransform)stick.transform).anchoredPosition = new Vector2(120, 80);
            left = Scenes.Child(canvas, "Left", typeof(Image)).AddComponent<ButtonPositionScript>();
            right = Scenes.Child(canvas, "Right", typeof(Image)).AddComponent<ButtonPositionScript>();
            model = Scenes.Child(canvas, "Model", typeof(Image)).AddComponent<ButtonPositionScript_3dms>();
            left.joystic = right.joystic = model.joystic = stick;
            left.position = ButtonPositionScript.ButtonPositionEnum.Left;
            right.position = ButtonPositionScript.ButtonPositionEnum.Right;
            left.on = model.on = Scenes.Sprites("on")[0];
            left.off = model.off = Scenes.Sprites("off")[0];
        });
        Host.Frame();
        RectTransform l = (RectTransform)left.transform, r = (RectTransform)right.transform;
        // The Left button mirrors the joystick's x to -120, keeps y at 80, takes pivot (1, 0) and
        // copies the folder's size. The Right button takes the joystick's position as it is, and
        // its anchorMax is (0, 0).
        Assert.Equal(new Vector2(-120, 80), l.anchoredPosition);
        Assert.Equal(new Vector2(1, 0), l.pivot);
        Assert.Equal(new Vector2(200, 200), l.sizeDelta);
        Assert.Equal(new Vector2(120, 80), r.anchoredPosition);
        Assert.Equal(new Vector2(0, 0), r.anchorMax);
        ((RectTransform)stick.transform).anchoredPosition = new Vector2(150, 90);
        Host.Frame();
        Assert.Equal(new Vector2(-150, 90), l.anchoredPosition);
        // The 3D-model button is given the joystick too but stays at (0, 0).
        Assert.Equal(Vector2.zero, ((RectTransform)model.transform).anchoredPosition);

        string events = "";
        left.UiGameButtonDown.AddListener(() => events += "down ");
        left.UiGameButtonUp.AddListener(() => events += "up ");
        model.UiGameButtonDown.AddListener(() => events += "3d-down ");
        model.UiGameButtonUp.AddListener(() => events += "3d-up ");
        left.On();
        model.On();
        Assert.Same(left.on, left.GetComponent<Image>().sprite);
        Assert.Same(model.on, model.GetComponent<Image>().sprite);
        left.Off();
        model.Off();
        Assert.Same(model.off, model.GetComponent<Image>().sprite);
        // The listeners ran in the order of the On and Off calls, and each button's Image shows
        // its on sprite after On and its off sprite after Off.
        Assert.Equal("down 3d-down up 3d-up ", events);
    }

    [Fact]
    public void GameEventsShowAMessageThroughTheUiAndCloseIt()
    {
        GameEvents game = null;
        GameObject border = null;
        Host.Scene(() =>
        {
            game = new GameObject("Game").AddComponent<GameEvents>();
            UiMessagesScript.message = Scenes.Add<RawImage>(null, "Message");
            UiMessagesScript.buttonImg = Scenes.Add<RawImage>(null, "MessageButton");
            UiMessagesScript.buttonOk = Scenes.Add<Button>(null, "MessageOk");
            AppManager.BorderImage = border = new GameObject("Border");
        });
        // The message UI lives in static fields of UiMessagesScript. Calling CloseMessage first
        // makes the test start from a hidden message.
        game.SetMessageAction(UiMessagesScript.ShowMessage);
        game.messageClose.AddListener(UiMessagesScript.CloseMessage);
        UiMessagesScript.CloseMessage();

        var text = new Texture2D(4, 4);
        var button = new Texture2D(2, 2);
        var callback = new Button.ButtonClickedEvent();
        // ShowMessage shows both images with the given textures and makes buttonOk's onClick the
        // very callback instance passed in, checked with Assert.Same.
        game.ShowMessage(text, button, callback);
        Assert.True(UiMessagesScript.message.gameObject.activeSelf);
        Assert.Same(text, UiMessagesScript.message.texture);
        Assert.True(UiMessagesScript.buttonImg.gameObject.activeSelf);
        Assert.Same(button, UiMessagesScript.buttonImg.texture);
        Assert.Same(callback, UiMessagesScript.buttonOk.onClick);
        // Showing a message also hides the object registered as AppManager.BorderImage.
        Assert.False(border.activeSelf);

        // The game's close call reaches UiMessagesScript.CloseMessage through the messageClose
        // listener and hides the message, the button image and the OK button.
        game.CloseMessage();
        Assert.False(UiMessagesScript.message.gameObject.activeSelf);
        Assert.False(UiMessagesScript.buttonImg.gameObject.activeSelf);
        Assert.False(UiMessagesScript.buttonOk.gameObject.activeSelf);
    }

    [Fact]
    public void TrackableHandlerTurnsRenderersCollidersAndCanvasesOffWhenLostAndOnWhenFound()
    {
        GameObject marker = null;
        Host.Scene(() =>
        {
            marker = Marker("cover1");
            marker.AddComponent<DefaultTrackableEventHandler>();
            // One child is active with a renderer and a collider. The other is inactive with a
            // renderer and a canvas, so the handler has to reach inactive children too.
            Scenes.Child(marker, "Model", typeof(MeshRenderer), typeof(BoxCollider));
            Scenes.Child(marker, "Hidden", typeof(MeshRenderer), typeof(Canvas)).SetActive(false);
        });
        Host.Frame();
        // Passing true includes inactive children, which gives four flags in order: the two
        // renderers, the collider and the canvas.
        Func<bool[]> states = () => marker.GetComponentsInChildren<Renderer>(true).Select(c => c.enabled)
            .Concat(marker.GetComponentsInChildren<Collider>(true).Select(c => c.enabled))
            .Concat(marker.GetComponentsInChildren<Canvas>(true).Select(c => c.enabled)).ToArray();

        Host.ReportStatus("cover1", TrackableBehaviour.Status.NOT_FOUND);
        Assert.Equal(new[] { false, false, false, false }, states());
        // TRACKED turns on all four, including those on the inactive child. NOT_FOUND turns all
        // four off again.
        Host.ReportStatus("cover1", TrackableBehaviour.Status.TRACKED);
        Assert.Equal(new[] { true, true, true, true }, states());
        Host.ReportStatus("cover1", TrackableBehaviour.Status.NOT_FOUND);
        Assert.Equal(new[] { false, false, false, false }, states());
    }

    [Fact]
    public void RenderedModelKeepsItsLastPictureWhenTheMarkerIsLost()
    {
        Camera cam = null;
        RC_Get_Texture screen = null;
        Host.Scene(() =>
        {
            GameObject marker = Marker("game");
            marker.AddComponent<TrackableEventHandler>();
            GameObject model = Scenes.Child(marker, "Model");
            model.AddComponent<MarkerHelper>().IsRenderer = true;
            cam = Scenes.Add<Camera>(model, "RenderCamera");
            // The render camera draws into a 64 by 32 texture. The size is checked on the picture
            // that is kept when the marker is lost.
            cam.targetTexture = new RenderTexture(64, 32, 0);
            screen = Scenes.Child(model, "Screen", typeof(MeshRenderer)).AddComponent<RC_Get_Texture>();
            screen.renderCamera = cam;
        });
        Host.Frame();
        // Losing the marker turns the render camera off. The screen keeps a Texture2D copy of the
        // same 64 by 32 size, not the RenderTexture the camera drew into.
        Host.ReportStatus("game", TrackableBehaviour.Status.NOT_FOUND);

        Assert.False(cam.enabled);
        Texture picture = screen.GetComponent<Renderer>().material.mainTexture;
        Assert.IsType<Texture2D>(picture);
        Assert.Equal(new[] { 64, 32 }, new[] { picture.width, picture.height });
    }

    [Fact]
    public void LayoutHelpersSizeAndPlaceFromTheCanvasAndTheirParent()
    {
        RectTransform square = null, loose = null, aligned = null, placed = null;
        RalativePosition relative = null;
        Camera cam = null;
        Host.Scene(() =>
        {
            GameObject canvas = new GameObject("StartCanvas", typeof(RectTransform), typeof(CanvasScaler));
            // The canvas scaler's reference resolution of 1080 by 1920 is where the layout sizes
            // below come from.
            canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
            GameObject panel = Scenes.Child(canvas, "Panel", typeof(RectTransform));
            square = (RectTransform)Scenes.Child(panel, "Square", typeof(RectTransform), typeof(ImageFit)).transform;
            loose = (RectTransform)Scenes.Child(Scenes.Child(null, "Other"), "Loose", typeof(RectTransform), typeof(ImageFit)).transform;
            aligned = (RectTransform)Scenes.Child(canvas, "Aligned", typeof(RectTransform), typeof(ObjAlign)).transform;
            aligned.GetComponent<ObjAlign>().X_Procent = 0.25f;
            aligned.anchoredPosition = new Vector2(0, 7);
            ((RectTransform)panel.transform).sizeDelta = new Vector2(200, 100);
            relative = Scenes.Child(panel, "Relative", typeof(RectTransform)).AddComponent<RalativePosition>();
            placed = (RectTransform)relative.transform;
            placed.sizeDelta = new Vector2(20, 10);
            relative._x = 0.25f;
            relative._y = 0.5f;
            GameObject holder = new GameObject("Holder");
            holder.transform.localScale = new Vector3(1, 1, 2);
            cam = Scenes.Child(holder, "Camera", typeof(Camera), typeof(SetOrthographicSize)).GetComponent<Camera>();
        });
        Host.Frame();
        // The fitted image under the scaled canvas becomes a 1080 by 1080 square, the reference
        // width on both sides. The one outside any canvas stays at zero size.
        Assert.Equal(new Vector2(1080, 1080), square.sizeDelta);
        Assert.Equal(Vector2.zero, loose.sizeDelta);
        // An X_Procent of 0.25 gives x = 0.25 × 1080 = 270, and y keeps its 7.
        Assert.Equal(new Vector2(270, 7), aligned.anchoredPosition);
        // In the 200 by 100 panel, with a size of 20 by 10: x = 0.25 × 200 + 20 / 2 = 60 and y =
        // -(0.5 × 100) - 10 / 2 = -55.
        Assert.Equal(new Vector2(60, -55), placed.anchoredPosition);
        // Setting x takes effect at once, with no frame in between: 0.5 × 200 + 10 = 110.
        relative.x = 0.5f;
        Assert.Equal(new Vector2(110, -55), placed.anchoredPosition);
        Assert.Equal(10f, cam.orthographicSize);
    }

    [Fact]
    public void RelativeSizeScalesToItsParentAndPlacesItselfByEachAlignment()
    {
        // Each case is an alignment and its expected anchored position in a 200 by 100 panel, for
        // a child sized 0.5 × 200 = 100 by 0.2 × 100 = 20. Left, centre and right give x = 50, 100
        // and 150. Top, middle and bottom give y = -10, -50 and -90. Custom keeps the (7, 7) set
        // in setup.
        var expected = new (SpriteAlignment, float, float)[]
        {
            (SpriteAlignment.Center, 100, -50), (SpriteAlignment.TopLeft, 50, -10), (SpriteAlignment.TopCenter, 100, -10),
            (SpriteAlignment.TopRight, 150, -10), (SpriteAlignment.LeftCenter, 50, -50), (SpriteAlignment.RightCenter, 150, -50),
            (SpriteAlignment.BottomLeft, 50, -90), (SpriteAlignment.BottomCenter, 100, -90), (SpriteAlignment.BottomRight, 150, -90),
            (SpriteAlignment.Custom, 7, 7),
        };
        RectTransform panel = null;
        RelativeSize[] sizes = null;
        Host.Scene(() =>
        {
            panel = (RectTransform)new GameObject("Panel", typeof(RectTransform)).transform;
            panel.sizeDelta = new Vector2(200, 100);
            sizes = expected.Select(e =>
            {
                RelativeSize size = Scenes.Child(panel.gameObject, e.Item1.ToString(), typeof(RectTransform)).AddComponent<RelativeSize>();
                size.aligment = e.Item1;
                size.w = 0.5f;
                size.h = 0.2f;
                ((RectTransform)size.transform).anchoredPosition = new Vector2(7, 7);
                return size;
            }).ToArray();
        });
        Host.Frame();
        for (int i = 0; i < expected.Length; i++)
        {
            var rt = (RectTransform)sizes[i].transform;
            // Every alignment gets the same size, a fraction of the parent's.
            Assert.Equal(new Vector2(100, 20), rt.sizeDelta);
            Assert.Equal(new Vector2(expected[i].Item2, expected[i].Item3), rt.anchoredPosition);
        }
        // Widening the panel to 400 changes the Center child to 200 wide at x = 200 after one
        // frame, so size and place are worked out again each frame.
        panel.sizeDelta = new Vector2(400, 100);
        Host.Frame();
        Assert.Equal(new Vector2(200, 20), ((RectTransform)sizes[0].transform).sizeDelta);
        Assert.Equal(new Vector2(200, -50), ((RectTransform)sizes[0].transform).anchoredPosition);
    }

    [Fact]
    public void LoadingTextAddsADotEveryHalfSecondAndStartsOverWhenShownAgain()
    {
        Text text = null;
        Host.Scene(() => text = Scenes.Child(null, "Loading", typeof(Text), typeof(AnimatorTextLoading)).GetComponent<Text>());
        // Five samples taken half a second apart show the base text, then one, two and three dots,
        // then the base text again. The dots start over after three.
        string[] seen = new string[5];
        for (int i = 0; i < 5; i++)
        {
            seen[i] = text.text;
            Host.RunSeconds(0.5f);
        }
        Assert.Equal(new[] { "ИДЕТ ЗАГРУЗКА", "ИДЕТ ЗАГРУЗКА.", "ИДЕТ ЗАГРУЗКА..", "ИДЕТ ЗАГРУЗКА...", "ИДЕТ ЗАГРУЗКА" }, seen);
        // After another second the dots are partway through a cycle. Deactivating and reactivating
        // resets the text to the base, and the first dot comes back 0.5 s later.
        Host.RunSeconds(1);
        text.gameObject.SetActive(false);
        text.gameObject.SetActive(true);
        Assert.Equal("ИДЕТ ЗАГРУЗКА", text.text);
        Host.RunSeconds(0.5f);
        Assert.Equal("ИДЕТ ЗАГРУЗКА.", text.text);
    }

    [Fact]
    public void LoaderImageRegistersAndHidesItselfThenSpinsWhenShown()
    {
        LoadAnimationScript loader = null;
        Host.Scene(() => loader = Scenes.Child(null, "Loader", typeof(Image)).AddComponent<LoadAnimationScript>());
        // After its first frame the loader has stored itself as AppManager.LoaderImage and
        // deactivated itself.
        Host.Frame();
        Assert.Same(loader.gameObject, AppManager.LoaderImage);
        Assert.False(loader.gameObject.activeSelf);
        loader.gameObject.SetActive(true);
        // One second after being shown again, the image has turned to 100 degrees about z (checked
        // to 2 decimals).
        Host.RunSeconds(1);
        Assert.Equal(100f, loader.transform.eulerAngles.z, 2);
    }

    [Fact]
    public void StartScriptLoadsItsScene()
    {
        Host.Scene(() => new GameObject("Start").AddComponent<startScript>().SceneName = "main");
        // One frame is enough for the named scene to become the active one.
        Host.Frame();
        Assert.Equal("main", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CameraAndProjectorCopyTheArCameraOnceItHasStarted()
    {
        Camera ar = null, copy = null;
        Projector projector = null;
        Host.Scene(() =>
        {
            ar = new GameObject("ARCamera", typeof(Camera)).GetComponent<Camera>();
            ar.aspect = 0.5f;
            ar.fieldOfView = 40;
            ar.transform.position = new Vector3(1, 2, 3);
            copy = new GameObject("Copy", typeof(Camera)).GetComponent<Camera>();
            copy.gameObject.AddComponent<CopyCameraData>().targetCamera = ar;
            projector = new GameObject("Projector", typeof(Projector)).GetComponent<Projector>();
            projector.gameObject.AddComponent<ProjectorCopyCameraData>().targetCamera = ar;
        });
        // At 0.9 s the projector still has its default aspect of 1. By 1.1 s it has copied the AR
        // camera's aspect of 0.5 and field of view of 40.
        Host.RunSeconds(0.9f);
        Assert.Equal(1f, projector.aspectRatio);
        Host.RunSeconds(0.2f);
        Assert.Equal(0.5f, projector.aspectRatio);
        Assert.Equal(40f, projector.fieldOfView);
        // At 1.1 s the camera copy has not yet taken the AR camera's position.
        Assert.Equal(Vector3.zero, copy.transform.position);

        // By 2.1 s the copy has the aspect, field of view and position.
        Host.RunSeconds(1);
        Assert.Equal(0.5f, copy.aspect);
        Assert.Equal(40f, copy.fieldOfView);
        Assert.Equal(new Vector3(1, 2, 3), copy.transform.position);
        // A later rotation of the AR camera reaches the copy within one frame, so copying goes on
        // every frame.
        ar.transform.rotation = Quaternion.Euler(0, 30, 0);
        Host.Frame();
        Assert.True(copy.transform.rotation == ar.transform.rotation);
    }

    [Fact]
    public void ProjectorTextureTakesTheWidthTierOfTheScreenAndItsShape()
    {
        // Each screen width gives the largest power of two strictly below it: 2049 gives 2048,
        // 2048 gives 1024, 1025 gives 1024, 1024 gives 512 and 513 gives 512. The height is twice
        // that, keeping the screen's 1:2 shape.
        foreach (var (screen, expected) in new[] { (2049, 2048), (2048, 1024), (1025, 1024), (1024, 512), (513, 512) })
        {
            // Every pass resets the host, as the AppTest constructor does once per test, and then
            // sets its own screen size before building the scene.
            Host.Reset(Data);
            Host.SetScreen(screen, screen * 2);
            RenderTextureToProjector setup = null;
            Host.Scene(() =>
            {
                setup = new GameObject("ProjectorCamera", typeof(Camera)).AddComponent<RenderTextureToProjector>();
                setup.cameraAr = new GameObject("ARCamera", typeof(Camera)).GetComponent<Camera>();
                setup._projector = new GameObject("Projector", typeof(Projector)).GetComponent<Projector>();
                setup._projector.material = new Material(Shader.Find("Projector/Multiply"));
            });
            Host.Frame();
            RenderTexture texture = setup._texture;
            // The texture uses point filtering and is shared: it is both the camera's target and
            // the projector material's _ShadowTex.
            Assert.Equal(new[] { expected, expected * 2 }, new[] { texture.width, texture.height });
            Assert.Equal(FilterMode.Point, texture.filterMode);
            Assert.Same(texture, setup.GetComponent<Camera>().targetTexture);
            Assert.Same(texture, setup._projector.material.GetTexture("_ShadowTex"));
        }
    }
}
