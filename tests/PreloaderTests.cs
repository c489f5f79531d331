using System.IO;
using ArLib;
using Stubs;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PreloaderTests : AppTest
{
    [Fact]
    public void FirstRunSavesConfigAndMarkersAndLoadsMainOnceThePrivacyNoticeIsAccepted()
    {
        Scenes.Preloader preloader = Scenes.BuildPreloader();
        Assert.True(Host.RunUntil(() => preloader.helper.Texts.text == "100%"));

        Assert.Equal(File.ReadAllText(ContentFile("prod/android.xml")), File.ReadAllText(DataFile("valrito_android.xml")));
        Assert.Equal(File.ReadAllText(ContentFile("files/markers/ValritoPlus.xml")), File.ReadAllText(DataFile("ValritoPlus.xml")));
        Assert.Equal("DAT", File.ReadAllText(DataFile("ValritoPlus.dat")));
        Assert.Equal("http://content.example/files/", AppManager.base_url);
        Assert.True(preloader.helper.ImagePrivacyNotice.activeSelf);
        Host.Run(3);
        Assert.Null(SceneManager.GetActiveScene().name);

        preloader.helper.AcceptedPrivacyNotice();
        Host.Frame();
        Assert.Equal("main", SceneManager.GetActiveScene().name);
        Assert.Equal(1, PlayerPrefs.GetInt("NewGame"));
        Assert.Contains("RegisterForRemoteNotifications", Host.Logs);
    }
}
