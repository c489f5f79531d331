/*
 * Drives the main menu scene end to end through StartApp and checks what it shows, saves and
 * downloads. Journal finds a journal row by the text of its first label, and State reads the row's
 * second label. Downloaded fakes an earlier download by writing a saved record for each journal
 * plus old files for that journal's bundles. Download presses a row's button, waits for the button
 * to be usable again and runs two more frames. Saved records use % and | separators and are
 * compared as whole strings. Later tests cover gifts, menu panels, popups, the terms screen, the
 * back-button quit and the test loader with its dev content.
 */
using System.IO;
using System.Linq;
using ArLib;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

public class MainMenuTests : AppTest
{
    private Scenes.Main main;

    private JournalContainer Journal(string name)
    {
        // Single throws if no row, or more than one row, carries that name, so journal titles must
        // be unique in the list.
        return main.journalList.GetComponentsInChildren<JournalContainer>().Single(j => j.texts[0].text == name);
    }

    /// <summary>
    /// texts[1] is the state label, which the tests expect to read 0%, 100% or Error.
    /// </summary>
    private static string State(JournalContainer journal) { return journal.texts[1].text; }

    // Files and records of an earlier download of the given journals' bundles.
    private void Downloaded(string record, params string[] journals)
    {
        foreach (string journal in journals)
        {
            PlayerPrefs.SetString(journal, record);
            // Journal 1 owns cover1 with its gif, plus game; any other name gets game and
            // model_3dms, so game is shared between the two journals.
            foreach (string file in journal == "Journal 1" ? new[] { "cover1.unity3d", "cover1.gif", "game.unity3d" } : new[] { "game.unity3d", "model_3dms.unity3d" })
                File.WriteAllText(DataFile(file), "old");
        }
    }

    private void Download(string journal)
    {
        Journal(journal).donwloadButton.onClick.Invoke();
        // The wait relies on the button staying non-interactable while the download runs. Its
        // return marks the end, and the two extra frames let the record and label settle.
        Assert.True(Host.RunUntil(() => Journal(journal).donwloadButton.interactable, 300));
        Host.Run(2);
    }

    [Fact]
    public void JournalListShowsEachJournalWithItsSizeStateAndNewBadge()
    {
        // Record 1|1%1| marks Journal 1 as fully downloaded before the app starts.
        Downloaded("1|1%1|", "Journal 1");

        main = StartApp();

        JournalContainer first = Journal("Journal 1"), second = Journal("Journal 2");
        // texts holds name, state and size in that order.
        Assert.Equal(new[] { "Journal 1", "100%", "13mb" }, first.texts.Take(3).Select(t => t.text));
        Assert.Equal("delete", first.donwloadButton.image.sprite.name);
        Assert.Equal(new[] { "Journal 2", "0%", "9mb" }, second.texts.Take(3).Select(t => t.text));
        Assert.Equal("download", second.donwloadButton.image.sprite.name);
        Assert.False(first.newJournal.activeSelf);
        Assert.True(second.newJournal.activeSelf);
        Assert.True(main.newBadge.activeSelf);
        Assert.Equal("A new journal is out", main.newPanel.GetComponentsInChildren<Text>()[1].text);
        Assert.True(main.newPanel.activeSelf);
        // With no saved flags, the first show marks only the second journal as new and saves 0%1,
        // one flag per journal in list order.
        Assert.Equal("0%1", PlayerPrefs.GetString("NewJournal"));
    }

    [Fact]
    public void NewJournalBadgeFollowsTheSavedFlagsOnLaterShows()
    {
        // A saved flag string takes precedence on later shows: the badges follow it, and it is not
        // rewritten.
        PlayerPrefs.SetString("NewJournal", "1%0");

        main = StartApp();

        Assert.True(Journal("Journal 1").newJournal.activeSelf);
        Assert.False(Journal("Journal 2").newJournal.activeSelf);
        Assert.Equal("1%0", PlayerPrefs.GetString("NewJournal"));
    }

    [Fact]
    public void DownloadFetchesEachBundleWithItsMediaAndSavesTheRecord()
    {
        main = StartApp();

        Download("Journal 1");

        JournalContainer journal = Journal("Journal 1");
        Assert.Equal("100%", State(journal));
        Assert.Equal("GIF89a", File.ReadAllText(DataFile("cover1.gif")));
        Assert.Equal("cover1", File.ReadAllText(DataFile("cover1.unity3d")));
        Assert.Equal("game", File.ReadAllText(DataFile("game.unity3d")));
        // After a full download the record equals the one Downloaded uses for a complete journal.
        Assert.Equal("1|1%1|", PlayerPrefs.GetString("Journal 1"));
        Assert.Equal("delete", journal.donwloadButton.image.sprite.name);
    }

    [Fact]
    public void DownloadSavesAVideoBesideItsBundle()
    {
        // Swapping the first bundle's gifurl for a videourl shows that the media file saved
        // follows whichever attribute is set.
        EditContent("prod/android.xml", config =>
        {
            var cover = config.Descendants("Bundle").First();
            cover.SetAttributeValue("gifurl", null);
            cover.SetAttributeValue("videourl", "cover1.mp4");
        });
        File.WriteAllText(ContentFile("files/cover1.mp4"), "MP4");
        main = StartApp();

        Download("Journal 1");

        Assert.Equal("MP4", File.ReadAllText(DataFile("cover1.mp4")));
        Assert.False(File.Exists(DataFile("cover1.gif")));
        Assert.Equal("100%", State(Journal("Journal 1")));
    }

    [Fact]
    public void FailedBundleShowsTheErrorAndClearsTheRecord()
    {
        // Removing game.unity3d makes the second bundle of Journal 1 fail after cover1 has
        // succeeded.
        File.Delete(ContentFile("files/game.unity3d"));
        main = StartApp();

        Journal("Journal 1").donwloadButton.onClick.Invoke();
        // The wait's result is not asserted; the sprite checks below fail on their own if the
        // Error state never appears.
        Host.RunUntil(() => State(Journal("Journal 1")) == "Error", 100);
        Assert.Equal("errorBar", Journal("Journal 1").progressBar.sprite.name);
        Host.Run(5);

        Assert.Equal("", PlayerPrefs.GetString("Journal 1"));
        Assert.Equal("errorBar", Journal("Journal 1").progressBar.sprite.name);
        // A missing file is not treated as a connection problem, so the popup stays closed.
        Assert.False(main.popupMessage.activeSelf);
    }

    [Fact]
    public void FailedFirstBundleClearsTheRecordToo()
    {
        // The same failure on the first bundle, showing the record is cleared whichever position
        // fails.
        File.Delete(ContentFile("files/cover1.unity3d"));
        main = StartApp();

        Download("Journal 1");

        Assert.Equal("", PlayerPrefs.GetString("Journal 1"));
        Assert.NotEqual("100%", State(Journal("Journal 1")));
    }

    [Fact]
    public void UnresolvedHostRaisesTheInternetPopup()
    {
        main = StartApp();
        // With name resolution lost, the download fails in a way that opens the popup on its first
        // panel, and no record is written.
        LoseNameResolution();

        Download("Journal 2");

        Assert.True(main.popupMessage.activeSelf);
        Assert.True(main.popups.panelMessage[0].activeSelf);
        Assert.Equal("", PlayerPrefs.GetString("Journal 2"));
    }

    /// <summary>
    /// Confirms whichever prompt is open.
    /// </summary>
    private void Yes() { main.yesButton.GetComponent<Button>().onClick.Invoke(); }

    [Fact]
    public void DeletingAJournalKeepsASharedBundleUntilItsLastHolderIsDeleted()
    {
        // Both journals are downloaded, so game.unity3d is held by both.
        Downloaded("1|1%1|", "Journal 1", "Journal 2");
        main = StartApp();

        Journal("Journal 1").donwloadButton.onClick.Invoke();
        Assert.Equal("Удалить журнал ?", main.popups.textPanel.text);
        Assert.True(main.popups.panelMessage[1].activeSelf);
        Yes();

        // Deleting Journal 1 removes cover1 and its gif but keeps game, because Journal 2 still
        // holds it.
        Assert.False(File.Exists(DataFile("cover1.unity3d")) || File.Exists(DataFile("cover1.gif")));
        Assert.True(File.Exists(DataFile("game.unity3d")));
        Assert.Equal("", PlayerPrefs.GetString("Journal 1"));
        Assert.Equal("0%", State(Journal("Journal 1")));
        Assert.False(main.popupMessage.activeSelf);

        Journal("Journal 2").donwloadButton.onClick.Invoke();
        Yes();
        // Once its last holder is deleted, game is removed as well.
        Assert.False(File.Exists(DataFile("game.unity3d")) || File.Exists(DataFile("model_3dms.unity3d")));
        Assert.Equal("0%", State(Journal("Journal 2")));
    }

    [Fact]
    public void ChangedJournalsAreRenewedAtOnceOrCountedForTheUpdatePanel()
    {
        // Record 0|1%0| differs from the full record 1|1%1|, so both journals count as changed at
        // start.
        Downloaded("0|1%0|", "Journal 1", "Journal 2");

        main = StartApp();
        // 60 frames let the automatic renewal finish.
        Host.Run(60);

        // Journal 1 is renewed at once: game is fetched anew, cover1 keeps its old content, and
        // the record becomes the full one.
        Assert.Equal("game", File.ReadAllText(DataFile("game.unity3d")));
        Assert.Equal("old", File.ReadAllText(DataFile("cover1.unity3d")));
        Assert.Equal("1|1%1|", PlayerPrefs.GetString("Journal 1"));
        // Journal 2 instead waits for the user. Its size label shows 2mb rather than a full size,
        // it is flagged for update, and its bundle stays old.
        JournalContainer second = Journal("Journal 2");
        Assert.Equal("2mb", second.texts[2].text);
        Assert.True(second.isUpdate && second.renewalButton.interactable);
        Assert.True(main.updatePanel.activeSelf);
        Assert.Equal(new[] { "Updates", "New versions of your journals" }, main.updatePanel.GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.Equal("old", File.ReadAllText(DataFile("model_3dms.unity3d")));

        // UpdateBundles renews the counted journals; the panel closes when done, and the count
        // drops back to 0.
        main.journals.UpdateBundles();
        Assert.True(Host.RunUntil(() => !main.updatePanel.activeSelf, 300));
        Assert.Equal("model_3dms", File.ReadAllText(DataFile("model_3dms.unity3d")));
        Assert.Equal("1|1%1|", PlayerPrefs.GetString("Journal 2"));
        Assert.Equal(0, main.popups.renewalLenght);
    }

    [Fact]
    public void SavedRecordShorterThanTheBundleListRenewsEveryBundle()
    {
        // A record with fewer entries than the journal has bundles makes every bundle be fetched
        // again; meanwhile the size shows the full 13mb.
        Downloaded("0|1|", "Journal 1");

        main = StartApp();
        Assert.Equal("13mb", Journal("Journal 1").texts[2].text);
        Host.Run(60);

        Assert.Equal("cover1", File.ReadAllText(DataFile("cover1.unity3d")));
        Assert.Equal("game", File.ReadAllText(DataFile("game.unity3d")));
        Assert.Equal("1|1%1|", PlayerPrefs.GetString("Journal 1"));
    }

    [Fact]
    public void ClearAppDeletesEveryDownloadRecordAndSavedFile()
    {
        Downloaded("1|1%1|", "Journal 1", "Journal 2");
        main = StartApp();

        // Clearing asks first, and nothing is removed until Yes is pressed.
        main.menu.GoClearApp();
        Assert.Equal("Очистить приложение ?", main.popups.textPanel.text);
        Yes();

        // The saved config and marker files are removed too, not only the bundles.
        foreach (string file in new[] { "cover1.unity3d", "cover1.gif", "game.unity3d", "model_3dms.unity3d", "valrito_android.xml", "ValritoPlus.xml", "ValritoPlus.dat" })
            Assert.False(File.Exists(DataFile(file)), file);
        Assert.Equal("", PlayerPrefs.GetString("Journal 1") + PlayerPrefs.GetString("Journal 2") + PlayerPrefs.GetString("NewJournal"));
        Assert.Equal(new[] { "0%", "0%" }, new[] { State(Journal("Journal 1")), State(Journal("Journal 2")) });
    }

    [Fact]
    public void GiftsAreListedCountedAndOpened()
    {
        main = StartApp();

        GiftContainer[] gifts = main.giftList.GetComponentsInChildren<GiftContainer>();
        Assert.Equal(new[] { "Poster", "Stickers" }, gifts.Select(g => g.GetComponentInChildren<Text>().text));
        Assert.Equal(new[] { "left", "right" }, gifts.Select(g => g.GetComponent<Image>().sprite.name));
        Assert.True(main.giftBadge.activeSelf);
        Assert.Equal("1", main.giftBadge.GetComponentInChildren<Text>().text);
        // The saved gift string holds one entry per gift, and the badge count of 1 matches the
        // single gift flagged new.
        Assert.Equal("1%1|1%0|", PlayerPrefs.GetString("Gift"));

        // Opening the gifts panel hides the badge and clears the new flag in the saved string.
        main.menu.SetPodarki();
        Assert.False(main.giftBadge.activeSelf);
        Assert.True(main.menu.podarki.activeSelf);
        Assert.Equal("1%1|0%0|", PlayerPrefs.GetString("Gift"));
        // toUrl opens the gift's link through the host.
        gifts[0].toUrl();
        Assert.Equal("http://shop.example/poster", Host.OpenedUrls.Last());
    }

    [Theory]
    [InlineData("1%1|0%0|", false, "")]
    [InlineData("0%1|0%1|", true, "2")]
    public void GiftBadgeCountsChangedNewGiftsAndSavedFlags(string saved, bool badge, string count)
    {
        // Saved flags decide the badge. The first case gives no badge and an empty count, the
        // second a count of 2, and neither string is rewritten.
        PlayerPrefs.SetString("Gift", saved);

        main = StartApp();

        Assert.Equal(badge, main.giftBadge.activeSelf);
        // Including inactive children reaches the count text even while the badge is hidden.
        Assert.Equal(count, main.giftBadge.GetComponentInChildren<Text>(true).text);
        Assert.Equal(saved, PlayerPrefs.GetString("Gift"));
    }

    [Fact]
    public void MenuSwitchesPanelsOpensAddressesAndLogsScreens()
    {
        main = StartApp();
        HelpScreenScript menu = main.menu;

        menu.SetHelp();
        // The panels are exclusive: each setter shows its own panel and hides the others.
        Assert.Equal(new[] { false, true, false }, new[] { menu.start, menu.help, menu.instruktion }.Select(p => p.activeSelf));
        menu.SetInstruktion();
        Assert.Equal(new[] { false, true }, new[] { menu.help, menu.instruktion }.Select(p => p.activeSelf));
        menu.SetPodpiska();
        Assert.True(menu.podpiska.activeSelf && !menu.start.activeSelf);
        menu.SetStart();
        Assert.Equal(new[] { true, false, false, false, false }, new[] { menu.start, menu.help, menu.instruktion, menu.podpiska, menu.podarki }.Select(p => p.activeSelf));
        menu.SetKladovaya();
        // SetKladovaya shows the journal canvas through its group alpha.
        Assert.Equal(1, main.journalCanvas.GetComponent<CanvasGroup>().alpha);
        menu.GoTest();
        menu.GoBuyBY();
        menu.GoBuyRU();
        menu.GoBuyKZ();
        menu.GoBuyOther();
        // Each of the five calls opens one address.
        Assert.Equal(5, Host.OpenedUrls.Count(u => u.Contains(".example/")));
        menu.CheckNewJournal();
        // CheckNewJournal clears both new flags.
        Assert.Equal("0%0", PlayerPrefs.GetString("NewJournal"));
        Assert.Contains("GA StartSession", Host.Logs);
        Assert.Contains("GA LogScreen Start help", Host.Logs);
        Assert.Contains("GA LogScreen Kladovaya", Host.Logs);
    }

    [Fact]
    public void CloseScreenOpensTheCameraAndBackToMenuUndoesIt()
    {
        main = StartApp();
        Host.StartCamera();
        // The camera is started and two frames run, so tracking is live before CloseScreen.
        Host.Run(2);

        main.menu.CloseScreen();

        Assert.Equal(0, main.menu.GetComponent<CanvasGroup>().alpha);
        Assert.True(main.menu.backMenu.activeSelf && main.menu.screenShare.activeSelf && main.menu.border.activeSelf);
        // appStarted follows the camera screen: CloseScreen sets it and BackToMenu clears it.
        Assert.True(AppManager.appStarted);

        main.menu.BackToMenu();
        Assert.False(main.menu.backMenu.activeSelf || main.menu.screenShare.activeSelf || main.menu.border.activeSelf);
        Assert.False(AppManager.appStarted);
        Assert.Equal(1, main.menu.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(0, main.journalCanvas.GetComponent<CanvasGroup>().alpha);

        // A marker tracked while the menu is up is not announced; it is logged only once the
        // camera screen opens again.
        Host.ReportStatus("cover1", TrackableBehaviour.Status.TRACKED);
        Assert.DoesNotContain("Trackable cover1 found", Host.Logs);
        main.menu.CloseScreen();
        Assert.Contains("Trackable cover1 found", Host.Logs);
    }

    [Fact]
    public void PopupsShowTheVersionMessagesAndTheDownloadOfAMissingBundle()
    {
        main = StartApp();
        PopupManager popups = main.popups;
        Assert.Equal("0.1.1", popups.textVersion.text);

        // OnClick picks a panel by message type and shows only that one.
        popups.OnClick(TypeMessage.Internet);
        Assert.True(main.popupMessage.activeSelf && popups.panelMessage[0].activeSelf && !popups.panelMessage[1].activeSelf);
        popups.ClosePopupMessage();
        popups.OnClick(TypeMessage.RemoveBundle);
        Assert.True(popups.panelMessage[1].activeSelf && !popups.panelMessage[0].activeSelf);
        popups.ClosePopupMessage();
        Assert.False(main.popupMessage.activeSelf || popups.panelMessage[1].activeSelf);

        // ShowPopup and FoundBundleLoad are called in this order. After model_3dms is found, the
        // download popup offers Journal 2, the journal holding that bundle.
        popups.ShowPopup();
        popups.FoundBundleLoad("cover1");
        Host.Run(2);
        popups.ShowPopup();
        popups.ShowPopup();
        popups.FoundBundleLoad("model_3dms");
        Host.Run(2);
        var download = main.downloadPopup.GetComponent<JournalContainer>();
        Assert.True(main.downloadPopup.activeSelf);
        Assert.Equal("Загрузите Journal 2 с эффектами для просмотра!", download.texts[0].text);
        // UpdateLoadContentPopup downloads only that journal: model_3dms arrives, cover1 does not,
        // and the button then reads OK.
        popups.UpdateLoadContentPopup();
        Assert.True(Host.RunUntil(() => download.texts[1].text == "100%", 100));
        Assert.Equal("model_3dms", File.ReadAllText(DataFile("model_3dms.unity3d")));
        Assert.False(File.Exists(DataFile("cover1.unity3d")));
        Assert.Equal("1|1%1|", PlayerPrefs.GetString("Journal 2"));
        Assert.Equal("ОК", download.donwloadButton.GetComponentInChildren<Text>().text);

        // inLarder closes the popup and shows the journal canvas.
        popups.inLarder();
        Assert.False(main.downloadPopup.activeSelf);
        Assert.Equal(1, main.journalCanvas.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void OnUnloadMarkerTellsTrackedMarkersAgain()
    {
        Bundle("game");
        main = StartApp();
        Host.StartCamera();
        Host.Run(2);
        // appStarted is set by hand so the tracked report is announced at once, giving the first
        // log line; OnUnloadMarker repeats it, giving two.
        AppManager.appStarted = true;
        Host.ReportStatus("game", TrackableBehaviour.Status.TRACKED);

        main.popups.OnUnloadMarker();

        Assert.Equal(2, Host.Logs.Count(l => l == "Trackable game found"));
    }

    private AgreementScript Terms(out GameObject start)
    {
        AgreementScript terms = null;
        GameObject startScreen = null;
        // The start screen begins hidden and is wired into the terms object. One frame then lets
        // the terms script read the saved file.
        Host.Scene(() =>
        {
            startScreen = new GameObject("Start");
            startScreen.SetActive(false);
            terms = new GameObject("Terms").AddComponent<AgreementScript>();
            terms.startScreen = startScreen;
        });
        Host.Frame();
        start = startScreen;
        return terms;
    }

    [Fact]
    public void TermsStayUntilAgreedThenTheStartScreenShowsAtOnce()
    {
        AgreementScript terms = Terms(out GameObject start);
        Assert.True(terms && !start.activeSelf);

        terms.Agree();
        Host.Frame();
        // Agreeing writes exactly these four bytes, shows the start screen and destroys the terms
        // object, so Unity's bool check on it is false.
        Assert.Equal(new byte[] { 0xAA, 0xBB, 0xCC, 0xDD }, File.ReadAllBytes(DataFile("agree.sav")));
        Assert.True(start.activeSelf);
        Assert.False(terms);

        // A second scene finds the file and skips the terms at once.
        terms = Terms(out start);
        Assert.True(start.activeSelf);
        Assert.False(terms);
    }

    [Fact]
    public void TermsFileWithOtherBytesCountsAsNotAgreed()
    {
        // A file one byte off counts as not agreed.
        File.WriteAllBytes(DataFile("agree.sav"), new byte[] { 0xAA, 0xBB, 0xCC, 0xDE });

        AgreementScript terms = Terms(out GameObject start);

        Assert.True(terms);
        Assert.False(start.activeSelf);
    }

    private void TapBackTwice(float secondsApart)
    {
        Host.Scene(() =>
        {
            // The quit script gets a GameManager with its analytics component, so the quit event
            // and the session stop can be logged.
            new GameObject("GameManager", typeof(GoogleAnalyticsV3)).AddComponent<GameManager>().ga = GameObject.Find("GameManager").GetComponent<GoogleAnalyticsV3>();
            new GameObject("Quit").AddComponent<ApplicationQuitScript>();
        });
        Host.Run(2);
        Host.KeyUp(KeyCode.Escape);
        Host.Frame();
        // The gap between the two Escape releases; the two tests place the limit between 1.5 and
        // 2.1 seconds.
        Host.RunSeconds(secondsApart);
        Host.KeyUp(KeyCode.Escape);
        Host.Frame();
    }

    [Fact]
    public void TwoBackTapsWithinTwoSecondsQuit()
    {
        TapBackTwice(1.5f);

        Assert.True(Host.QuitRequested);
        Assert.Contains("GA LogEvent Application/Quit/DoubleBackButtonTapped/1", Host.Logs);
        Assert.Contains("GA StopSession", Host.Logs);
    }

    [Fact]
    public void BackTapsTwoSecondsApartDoNotQuit()
    {
        TapBackTwice(2.1f);

        Assert.False(Host.QuitRequested);
    }

    private LoaderXmlTest DevLoader()
    {
        // Dev content copies the prod config and adds dev marker files. Prod is cut to one journal
        // with no gifts, so the rebuild after loading dev is visible.
        Directory.CreateDirectory(ContentFile("dev/markers"));
        File.Copy(ContentFile("prod/android.xml"), ContentFile("dev/android.xml"));
        File.WriteAllText(ContentFile("dev/markers/ValritoPlus.xml"), "<QCARConfig><ImageTarget name=\"dev\" /></QCARConfig>");
        File.WriteAllText(ContentFile("dev/markers/ValritoPlus.dat"), "DEV");
        EditContent("prod/android.xml", config =>
        {
            config.Descendants("Journal").Last().Remove();
            config.Element("Gifts").Remove();
        });
        main = StartApp();
        Host.StartCamera();
        LoaderXmlTest loader = null;
        Host.Scene(() =>
        {
            loader = new GameObject("LoaderXmlTest").AddComponent<LoaderXmlTest>();
            // The loader's UI parts are wired by hand, and the test UI starts hidden.
            loader.testUI = Scenes.Child(null, "TestUI");
            loader.testUI.SetActive(false);
            loader.input = Scenes.Child(null, "Input");
            loader.dynamicMH = main.dynamicMarkers;
            loader.JournalCont = main.journalList;
            loader.GiftCont = main.giftList;
            loader.texts = Scenes.Add<Text>(null, "Progress");
            loader.progressBar = Scenes.Add<Image>(null, "ProgressBar");
            loader.pass = Scenes.Add<Text>(null, "Password");
        });
        Host.Run(2);
        return loader;
    }

    [Fact]
    public void TestPasswordLoadsTheDevContentAndRebuildsTheLists()
    {
        LoaderXmlTest loader = DevLoader();
        Assert.Single(main.journalList.GetComponentsInChildren<JournalContainer>());
        // Five taps open the test UI.
        for (int i = 0; i < 5; i++) loader.Cliced();
        Host.Frame();
        Assert.True(loader.testUI.activeSelf);

        loader.pass.text = "dev";
        // The right password switches the base URL to dev and saves the dev config under its test
        // name. It then fetches the dev markers and rebuilds the journals, gifts and trackables.
        loader.PassEnter();
        Assert.True(Host.RunUntil(() => !loader.testUI.activeSelf, 100));
        Host.Run(2);

        Assert.Equal("http://content.example/dev/", AppManager.base_url);
        Assert.Equal(File.ReadAllText(ContentFile("dev/android.xml")), File.ReadAllText(DataFile("valrito_testandroid.xml")));
        Assert.Equal("DEV", File.ReadAllText(DataFile("ValritoPlus.dat")));
        Assert.Equal(new[] { "Journal 1", "Journal 2" }, main.journalList.GetComponentsInChildren<JournalContainer>().Select(j => j.texts[0].text));
        Assert.Equal(2, main.giftList.GetComponentsInChildren<GiftContainer>().Length);
        // Only the dev marker's trackable remains.
        Assert.Equal(new[] { "dev" }, Object.FindObjectsOfType<TrackableEventHandler>().Select(t => t.name));
    }

    [Fact]
    public void WrongTestPasswordClearsTheField()
    {
        LoaderXmlTest loader = DevLoader();
        loader.pass.text = "guess";

        // A wrong password only clears the field; nothing from dev is saved.
        loader.PassEnter();
        Host.Run(10);

        Assert.Equal("", loader.pass.text);
        Assert.False(File.Exists(DataFile("valrito_testandroid.xml")));
    }
}
