/*
 * Tests drive the preloader scene frame by frame on a simulated host, then check the data folder,
 * player prefs, logs, opened URLs and UI state. Each test edits the served config with
 * EditContent, may seed an earlier run with SavedRun, and builds the preloader directly or through
 * Play. The preloader field is shared between steps: Play reuses it, so a test can answer a prompt
 * and resume the same load. Setting it to null after Host.Reset forces a fresh build. A load
 * counts as finished once the active scene is "main".
 */
using System.IO;
using System.Linq;
using ArLib;
using Stubs;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PreloaderTests : AppTest
{
    /// <summary>
    /// Kept across Play calls so the scene carries on after a prompt is answered. Tests null it to
    /// start a new run.
    /// </summary>
    private Scenes.Preloader preloader;

    private PreLoaderHelper Helper { get { return preloader.helper; } }
    /// <summary>
    /// Before any scene is loaded this is null, which is what the tests assert while the load is
    /// held.
    /// </summary>
    private string Scene { get { return SceneManager.GetActiveScene().name; } }

    // A later run: config and marker database saved by an earlier one, privacy notice accepted.
    private void SavedRun(int id = 1, int versionMarkers = 1)
    {
        // The served config gets the same id and versionMarkers as the saved copy, so nothing
        // looks new unless a test edits it afterwards. The saved .dat holds "OLD" while a fetch
        // writes "DAT", which tells a kept marker file from a refetched one.
        EditContent("prod/android.xml", config =>
        {
            config.SetAttributeValue("id", id);
            config.Element("Info").SetAttributeValue("versionMarkers", versionMarkers);
        });
        File.Copy(ContentFile("prod/android.xml"), DataFile("valrito_android.xml"));
        File.WriteAllText(DataFile("ValritoPlus.xml"), "<QCARConfig />");
        File.WriteAllText(DataFile("ValritoPlus.dat"), "OLD");
        PlayerPrefs.SetInt("NewGame", 1);
        PlayerPrefs.Save();
    }

    private void Play(int frames = 200)
    {
        // Reuses an existing preloader. RunUntil stops as soon as "main" is active, or after the
        // frame budget; tests passing 100 expect the load to stop short of main.
        preloader = preloader ?? Scenes.BuildPreloader();
        Host.RunUntil(() => Scene == "main", frames);
    }

    [Fact]
    public void FirstRunSavesConfigAndMarkersAndLoadsMainOnceThePrivacyNoticeIsAccepted()
    {
        preloader = Scenes.BuildPreloader();
        // The first run waits for 100% rather than for main, because the privacy notice holds the
        // scene switch. The three extra frames below show it stays held.
        Assert.True(Host.RunUntil(() => Helper.Texts.text == "100%"));

        Assert.Equal(File.ReadAllText(ContentFile("prod/android.xml")), File.ReadAllText(DataFile("valrito_android.xml")));
        Assert.Equal(File.ReadAllText(ContentFile("files/markers/ValritoPlus.xml")), File.ReadAllText(DataFile("ValritoPlus.xml")));
        Assert.Equal("DAT", File.ReadAllText(DataFile("ValritoPlus.dat")));
        Assert.Equal("http://content.example/files/", AppManager.base_url);
        Assert.True(Helper.ImagePrivacyNotice.activeSelf);
        Host.Run(3);
        Assert.Null(Scene);

        // One frame after accepting is enough to reach main, and NewGame is stored as 1.
        Helper.AcceptedPrivacyNotice();
        Host.Frame();
        Assert.Equal("main", Scene);
        Assert.Equal(1, PlayerPrefs.GetInt("NewGame"));
        Assert.Contains("RegisterForRemoteNotifications", Host.Logs);
    }

    [Fact]
    public void PrivacyNoticeAnsweredBeforeTheEndOrAcceptedEarlierDoesNotHoldTheLoad()
    {
        preloader = Scenes.BuildPreloader();
        Host.Frame();
        // Accepting on the first frame, before loading ends, lets Play reach main with no second
        // answer.
        Helper.AcceptedPrivacyNotice();
        Assert.False(Helper.ImagePrivacyNotice.activeSelf);
        Play();
        Assert.Equal("main", Scene);

        // A new data folder with NewGame already 1 behaves like a run where the notice was
        // accepted earlier, so the notice stays hidden.
        Host.Reset(DataFile("second"));
        PlayerPrefs.SetInt("NewGame", 1);
        preloader = null;
        Play();
        Assert.Equal("main", Scene);
        Assert.False(Helper.ImagePrivacyNotice.activeSelf);
    }

    [Fact]
    public void LaterRunReplacesTheConfigWithAHigherIdAndKeepsMarkersOfTheSameVersion()
    {
        SavedRun();
        // Id 2 beats the saved id 1, so the config is replaced. versionMarkers stays 1, so the
        // .dat keeps "OLD".
        EditContent("prod/android.xml", config => config.SetAttributeValue("id", 2));

        Play();

        Assert.Equal("main", Scene);
        Assert.Equal("100%", Helper.Texts.text);
        Assert.Equal(2, XmlManager<XmlSetSerialized>.Instance.xmlSet.id);
        Assert.Contains("id=\"2\"", File.ReadAllText(DataFile("valrito_android.xml")));
        Assert.False(File.Exists(DataFile("tempvalrito_android.xml")));
        Assert.Equal("OLD", File.ReadAllText(DataFile("ValritoPlus.dat")));
    }

    [Fact]
    public void LaterRunFetchesMarkersAgainWhenTheirVersionChangedOrTheyAreMissing()
    {
        SavedRun();
        EditContent("prod/android.xml", config =>
        {
            config.SetAttributeValue("id", 2);
            config.Element("Info").SetAttributeValue("versionMarkers", 2);
        });
        Play();
        Assert.Equal("main", Scene);
        Assert.Equal("DAT", File.ReadAllText(DataFile("ValritoPlus.dat")));

        // Restarts on the existing data. The marker version now matches, but the missing xml file
        // still triggers a fetch.
        Host.Reset(Data);
        File.Delete(DataFile("ValritoPlus.xml"));
        preloader = null;
        Play();
        Assert.Equal("main", Scene);
        Assert.True(File.Exists(DataFile("ValritoPlus.xml")));
    }

    [Fact]
    public void LaterRunWithTheSameIdKeepsTheConfigAndDeletesTheTempFile()
    {
        // The served config keeps id 3, so a change to another attribute is not copied into the
        // saved config.
        SavedRun(id: 3);
        EditContent("prod/android.xml", config => config.SetAttributeValue("TextsUpdate", "changed"));

        Play();

        Assert.Equal("main", Scene);
        Assert.DoesNotContain("changed", File.ReadAllText(DataFile("valrito_android.xml")));
        Assert.False(File.Exists(DataFile("tempvalrito_android.xml")));
        Assert.Equal("OLD", File.ReadAllText(DataFile("ValritoPlus.dat")));
    }

    [Fact]
    public void OptionalAppUpdateWaitsForTheAnswerThenGoesOnOrOpensTheStore()
    {
        SavedRun();
        EditContent("prod/android.xml", config =>
        {
            config.SetAttributeValue("IsTables", "true");
            config.SetAttributeValue("AppVersion", "2.0");
        });

        // IsTables with a newer AppVersion raises the update prompt, which holds the load within
        // the frame budget.
        Play(100);

        Assert.Null(Scene);
        Assert.True(Helper.ImageUpdateApp.activeSelf);
        Assert.Equal("A new version of the app is out", Helper.ImageUpdateApp.GetComponentsInChildren<Text>()[1].text);
        Helper.UpdateApp(true);
        Assert.Equal("http://store.example/app", Host.OpenedUrls.Last());
        // Declining dismisses the prompt; Play then resumes the same preloader.
        Helper.UpdateApp(false);
        Play();
        Assert.Equal("main", Scene);
    }

    [Fact]
    public void CriticalAppUpdateStopsTheLoadWithoutTheSkipButton()
    {
        SavedRun();
        EditContent("prod/android.xml", config =>
        {
            config.SetAttributeValue("IsTables", "true");
            config.SetAttributeValue("AppVersion", "2.0");
            config.SetAttributeValue("IsCriticalUpdate", "true");
        });

        Play(100);

        Assert.Null(Scene);
        Assert.True(Helper.ImageUpdateApp.activeSelf);
        // With IsCriticalUpdate the prompt's first child has a single child, so the skip button is
        // absent.
        Assert.Equal(1, Helper.ImageUpdateApp.transform.GetChild(0).childCount);
        Assert.False(File.Exists(DataFile("tempvalrito_android.xml")));
    }

    [Fact]
    public void OfflineLaterRunGoesOnFromTheCache()
    {
        SavedRun();
        GoOffline();

        Play();

        Assert.Equal("main", Scene);
        Assert.Equal("100%", Helper.Texts.text);
        // The id comes from the cached config, since nothing could be fetched.
        Assert.Equal(1, XmlManager<XmlSetSerialized>.Instance.xmlSet.id);
    }

    [Fact]
    public void OfflineFirstRunShowsTheErrorAndTheReloadButtonThenStartsAgain()
    {
        // NewGame keeps the notice out of the way, so the stop below comes from having no cache
        // while offline.
        PlayerPrefs.SetInt("NewGame", 1);
        GoOffline();
        Play(100);

        Assert.Null(Scene);
        Assert.Equal("0%", Helper.Texts.text);
        // On the error the progress bar is set to SpriteUI[1].
        Assert.Same(Helper.SpriteUI[1], Helper.ProgressBarImage.sprite);
        Assert.True(Helper.ImagePopumErrorInternet.activeSelf);
        Assert.True(Helper.ButtonReload.activeSelf);

        GoOnline();
        // The reload button hides at once, before any frame runs.
        Helper.ButtonRefreshInternet();
        Assert.False(Helper.ButtonReload.activeSelf);
        Play();
        Assert.Equal("main", Scene);
        Assert.True(File.Exists(DataFile("ValritoPlus.dat")));
    }

    [Fact]
    public void ConfigThatDoesNotParseStopsTheLoadWithAnError()
    {
        // Truncated XML fails to parse. IsError is set and the markers are never fetched.
        File.WriteAllText(ContentFile("prod/android.xml"), "<ValritoApp id=");

        Play(100);

        Assert.Null(Scene);
        Assert.True(XmlManager<XmlSetSerialized>.Instance.IsError);
        Assert.False(File.Exists(DataFile("ValritoPlus.xml")));
    }
}
