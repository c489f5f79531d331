/*
 * The host's part of the app's two first scenes, which the Unity editor holds in the real project:
 * the objects of the preloader scene and of the main scene, built with the first commit's classes
 * and joined as those scenes join them.
 */
using System;
using ArLib;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// Each builder returns a holder with the objects the caller later reads or drives.
/// </summary>
public static class Scenes
{
    public class Preloader
    {
        public XmlManagerArLib xml;
        public PreLoaderHelper helper;
    }

    public class Main
    {
        public GameObject light, camera, loader, journalCanvas, journalList, giftList, updatePanel, newPanel;
        public GameObject popupMessage, yesButton, downloadPopup, renewalCount, giftBadge, newBadge;
        public MarkerManager markers;
        public PopupManager popups;
        public JournalManager journals;
        public GiftManager gifts;
        public HelpScreenScript menu;
        public DynamicMarkerHelper dynamicMarkers;
        public GameManager game;
    }

    /// <summary>
    /// A null parent leaves the object at the scene root; SetParent with false keeps its local
    /// position, rotation and scale as created.
    /// </summary>
    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Each call makes a separate child object: Add&lt;Text&gt;(canvas, "Progress") gives a child
    /// named Progress holding a Text.
    /// </summary>
    public static T Add<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name, typeof(T)).GetComponent<T>();
    }

    // A panel with the layout the code reads: child(0) holds buttons, child(1) holds texts.
    public static GameObject Panel(GameObject parent, string name, int texts)
    {
        GameObject panel = Child(parent, name, typeof(RectTransform));
        GameObject buttons = Child(panel, "Buttons", typeof(RectTransform));
        Add<Button>(buttons, "Ok");
        Add<Button>(buttons, "Skip");
        GameObject body = Child(panel, "Body", typeof(RectTransform));
        // texts = 2 gives Text0 and Text1, then an inactive Progress object, all under Body.
        for (int i = 0; i < texts; i++) Add<Text>(body, "Text" + i);
        Child(body, "Progress", typeof(RectTransform)).SetActive(false);
        // The panel starts hidden.
        panel.SetActive(false);
        return panel;
    }

    public static Sprite[] Sprites(params string[] names)
    {
        // Sprites with no texture, told apart by name; Program prints a gift's sprite name.
        return Array.ConvertAll(names, n => { Sprite s = Sprite.Create(null, default(Rect), default(Vector2)); s.name = n; return s; });
    }

    public static Preloader BuildPreloader()
    {
        var scene = new Preloader();
        // Built inside Host.Scene so Awake and OnEnable run once every field below is assigned,
        // not while each AddComponent runs.
        Host.Scene(() =>
        {
            scene.xml = new GameObject("XmlManager").AddComponent<XmlManagerArLib>();
            GameObject canvas = Child(null, "Canvas", typeof(RectTransform));
            // The helper is a child of the canvas; its UI fields are filled in below.
            scene.helper = Child(canvas, "PreLoader").AddComponent<PreLoaderHelper>();
            scene.helper.ProgressBarImage = Add<Image>(canvas, "ProgressBar");
            scene.helper.Texts = Add<Text>(canvas, "Progress");
            scene.helper.SpriteUI = Sprites("bar", "error");
            scene.helper.ButtonReload = Child(canvas, "Reload", typeof(Button));
            // The reload button and all four panels start hidden.
            scene.helper.ButtonReload.SetActive(false);
            // The two popups get one text each, and the two update panels get two.
            scene.helper.ImagePopumErrorInternet = Panel(canvas, "InternetPopup", 1);
            scene.helper.ImagePrivacyNotice = Panel(canvas, "PrivacyNotice", 1);
            scene.helper.ImageUpdateApp = Panel(canvas, "UpdateApp", 2);
            scene.helper.ImageUpdateBundle = Panel(canvas, "UpdateBundle", 2);
        });
        return scene;
    }

    // A journal list entry: texts (name, percent, size, renewal count), the download button with
    // its icon and label, the renewal and popup buttons, the progress bar and the new badge.
    public static JournalContainer JournalEntry(GameObject root, Sprite[] sprites)
    {
        root.AddComponent<RectTransform>();
        root.AddComponent<AudioSource>();
        var entry = root.AddComponent<JournalContainer>();
        // Texts are indexed in this order: 0 name, 1 percent, 2 size, 3 renewal count, which
        // starts at "0".
        entry.texts = new[] { Add<Text>(root, "Name"), Add<Text>(root, "Percent"), Add<Text>(root, "Size"), Add<Text>(root, "Renewals") };
        entry.texts[3].text = "0";
        entry.donwloadButton = Add<Button>(root, "Download");
        // The download button carries its own Image plus Icon and Label children.
        entry.donwloadButton.gameObject.AddComponent<Image>();
        Add<Image>(entry.donwloadButton.gameObject, "Icon");
        Add<Text>(entry.donwloadButton.gameObject, "Label");
        entry.renewalButton = Add<Button>(root, "Renewal");
        entry.popupShowButton = Add<Button>(root, "Show");
        entry.progressBar = Add<Image>(root, "ProgressBar");
        // The new badge starts hidden.
        entry.newJournal = Child(root, "NewBadge", typeof(RectTransform));
        entry.newJournal.SetActive(false);
        entry.spriteUI = sprites;
        return entry;
    }

    public static Main BuildMain()
    {
        var scene = new Main();
        // As in BuildPreloader, Awake and OnEnable wait until all the wiring below is done.
        Host.Scene(() =>
        {
            // MainCamera is the tag Camera.main looks for.
            scene.light = new GameObject("Directional Light", typeof(Light)) { tag = "Light" };
            scene.camera = new GameObject("ARCamera", typeof(Camera)) { tag = "MainCamera" };
            Child(scene.camera, "BackgroundPlane", typeof(MeshRenderer));

            scene.game = new GameObject("GameManager").AddComponent<GameManager>();
            // The analytics component sits on the game manager's own object.
            scene.game.ga = scene.game.gameObject.AddComponent<GoogleAnalyticsV3>();

            scene.markers = new GameObject("MarkerManager").AddComponent<MarkerManager>();
            GameObject ui = Child(null, "StartCanvas", typeof(RectTransform), typeof(CanvasScaler));
            // StatisticsPanel and MagnetNotPanel carry an Animator each.
            scene.markers.StatisticsPanel = Child(ui, "Statistics", typeof(Animator));
            scene.markers.MagnetNotPanel = Child(ui, "NotMagnet", typeof(Animator));
            scene.markers.UiDeleteGO = Child(ui, "Delete", typeof(Button));
            scene.markers.UiDeleteGO.SetActive(false);
            scene.markers.UiBackGO = Child(ui, "Back", typeof(RectTransform));

            scene.journalCanvas = Child(ui, "JournalCanvas", typeof(CanvasGroup));
            // Alpha 0 makes the journal canvas invisible while it stays active.
            scene.journalCanvas.GetComponent<CanvasGroup>().alpha = 0;
            scene.journalList = Child(scene.journalCanvas, "JournalList", typeof(RectTransform));
            scene.updatePanel = Panel(scene.journalCanvas, "UpdateBundles", 2);
            scene.newPanel = Panel(scene.journalCanvas, "NewBundles", 2);
            scene.giftList = Child(ui, "GiftList", typeof(RectTransform));

            scene.popups = Child(ui, "Popups").AddComponent<PopupManager>();
            scene.popupMessage = Child(ui, "PopupMessage", typeof(RectTransform));
            scene.popupMessage.SetActive(false);
            scene.popups.popupMessage = scene.popupMessage;
            // Index 0 is the internet message and 1 the remove message; both start hidden.
            scene.popups.panelMessage = new[] { Child(scene.popupMessage, "Internet"), Child(scene.popupMessage, "Remove") };
            Array.ForEach(scene.popups.panelMessage, panel => panel.SetActive(false));
            scene.popups.textPanel = Add<Text>(scene.popupMessage, "Text");
            // Chained assignments store the same object in the manager and in the holder.
            scene.popups.butttonYes = scene.yesButton = Child(scene.popupMessage, "Yes", typeof(Button));
            scene.popups.textVersion = Add<Text>(ui, "Version");
            scene.popups.journalCanvas = scene.journalCanvas;
            // Each badge gets a Count text child; the gift and new-journal badges start hidden,
            // and the renewal count starts shown.
            scene.popups.renewalCount = scene.renewalCount = Child(ui, "RenewalCount");
            Add<Text>(scene.renewalCount, "Count");
            scene.popups.renewalCountGift = scene.giftBadge = Child(ui, "GiftBadge");
            Add<Text>(scene.giftBadge, "Count");
            scene.giftBadge.SetActive(false);
            scene.popups.newJournal = scene.newBadge = Child(ui, "NewJournalBadge");
            scene.newBadge.SetActive(false);
            // One sprite array, in this order, is shared by the download popup entry and the
            // journal template.
            Sprite[] journalSprites = Sprites("download", "downloadIcon", "delete", "deleteIcon", "bar", "errorBar");
            JournalContainer popupEntry = JournalEntry(Child(ui, "DownloadPopup"), journalSprites);
            // The popup copy is marked isPopup; the template below is not.
            popupEntry.isPopup = true;
            scene.popups.popupDowloadMessage = scene.downloadPopup = popupEntry.gameObject;
            scene.downloadPopup.SetActive(false);

            // The journal manager gets the list, both bundle panels and a template entry.
            scene.journals = Child(ui, "Journals").AddComponent<JournalManager>();
            scene.journals.journalList = scene.journalList;
            scene.journals.imageGoUpdateBundle = scene.updatePanel;
            scene.journals.imageGoNewBundle = scene.newPanel;
            // Built on an object from Host.Prefab, which is marked as an asset rather than placed
            // in the scene.
            scene.journals.journalContainer = JournalEntry(Host.Prefab("JournalContainer"), journalSprites).gameObject;

            scene.gifts = Child(ui, "Gifts").AddComponent<GiftManager>();
            scene.gifts.giftList = scene.giftList;
            // The gift template holds an Image, a Button, a GiftContainer with sprites right then
            // left, and an Alias text, which is the only Text Program reads from a gift.
            GameObject gift = Host.Prefab("GiftContainer");
            gift.AddComponent<Image>();
            gift.AddComponent<Button>();
            gift.AddComponent<GiftContainer>().spriteImageButton = Sprites("right", "left");
            Add<Text>(gift, "Alias");
            scene.gifts.giftContainer = gift;

            // HelpScreenScript goes on the Menu object, which carries a CanvasGroup.
            scene.menu = Child(ui, "Menu", typeof(CanvasGroup)).AddComponent<HelpScreenScript>();
            scene.menu.start = Child(ui, "Start");
            scene.menu.help = Child(ui, "Help");
            scene.menu.instruktion = Child(ui, "Instruktion");
            scene.menu.podpiska = Child(ui, "Podpiska");
            scene.menu.podarki = Child(ui, "Podarki");
            scene.menu.border = Child(ui, "Border");
            // Border, ScreenShare and BackMenu start hidden; the other menu objects start shown.
            scene.menu.border.SetActive(false);
            scene.menu.screenShare = Child(ui, "ScreenShare");
            scene.menu.backMenu = Child(ui, "BackMenu");
            scene.menu.screenShare.SetActive(false);
            scene.menu.backMenu.SetActive(false);
            // The instruction marker has an Animator and a Text child.
            scene.menu.instructnMarker = Child(ui, "InstructionMarker", typeof(Animator));
            Add<Text>(scene.menu.instructnMarker, "Text");
            scene.menu.JournalCanvas = scene.journalCanvas;

            scene.loader = Child(ui, "Loader", typeof(Image), typeof(LoadAnimationScript));
            // The marker helper sits at the scene root; its loading object holds an animated Text
            // and a Reload button and starts hidden.
            scene.dynamicMarkers = new GameObject("DynamicMarker").AddComponent<DynamicMarkerHelper>();
            scene.dynamicMarkers.goImageMarker = Child(ui, "MarkerLoading");
            Child(scene.dynamicMarkers.goImageMarker, "Text", typeof(Text), typeof(AnimatorTextLoading));
            Child(scene.dynamicMarkers.goImageMarker, "Reload", typeof(Button));
            scene.dynamicMarkers.goImageMarker.SetActive(false);

            // UiMessagesScript's fields are static, so they are set on the type; they point at
            // this scene's objects, so they are set anew each time the main scene is built.
            UiMessagesScript.message = Add<RawImage>(ui, "Message");
            UiMessagesScript.buttonImg = Add<RawImage>(ui, "MessageButton");
            UiMessagesScript.buttonOk = Add<Button>(ui, "MessageOk");
            // The message, its button image and the OK button all start hidden.
            UiMessagesScript.message.gameObject.SetActive(false);
            UiMessagesScript.buttonImg.gameObject.SetActive(false);
            UiMessagesScript.buttonOk.gameObject.SetActive(false);
        });
        return scene;
    }
}
