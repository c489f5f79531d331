/*
 * Exercises the XML manager's download coroutines, the sample-config writer and the manifest
 * loader, using the test content folder as the server and the data folder as local storage.
 * Manager sets the base URL and builds a scene holding the manager, a progress bar and a progress
 * text. Manager must run before Play. Play wraps a routine in Then so that a flag flips when the
 * routine ends, then pumps frames until that happens. Each test checks saved files byte for byte
 * against the content files, along with the progress text and the IsError and IsVersion flags the
 * manager leaves set after a run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ArLib;
using ArLib.Xml;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// ArLib's XmlManager calls, XmlCreator and LoadScript.
public class LibraryTests : AppTest
{
    /// <summary>
    /// Base URL handed to the app manager. Files under ContentFile("files/...") are served below
    /// it, and the loaded config's prod address is expected to equal it.
    /// </summary>
    private const string Files = "http://content.example/files/";
    private XmlManagerArLib xml;
    private Image bar;
    private Text text;

    /// <summary>
    /// The fields are assigned inside the Host.Scene callback, so they are filled only after that
    /// callback has run; Play relies on xml being set.
    /// </summary>
    private void Manager()
    {
        AppManager.base_url = Files;
        Host.Scene(() =>
        {
            xml = new GameObject().AddComponent<XmlManagerArLib>();
            bar = Scenes.Add<Image>(null, "ProgressBar");
            text = Scenes.Add<Text>(null, "Progress");
        });
    }

    // Starts one of the manager's coroutines on it and runs frames until it ends.
    private void Play(IEnumerator routine)
    {
        bool done = false;
        // Then runs the routine as a nested coroutine of the manager and raises the flag only
        // after it finishes, so the wait below cannot end early.
        xml.StartCoroutine(Then(routine, () => done = true));
        // 500 frames is the cap, so a routine that never ends fails this assertion instead of
        // hanging the run.
        Assert.True(Host.RunUntil(() => done, 500));
    }

    private IEnumerator Then(IEnumerator routine, Action end)
    {
        // Yielding the started coroutine suspends this one until the inner routine completes; only
        // then does the end callback run.
        yield return xml.StartCoroutine(routine);
        end();
    }

    private static BundleSerializedXml Bundle(string alias, int version, string gif = null)
    {
        // The file name is always the alias plus .unity3d, and the gif name is optional; only
        // alias, version and gif vary between tests, while the other constructor arguments stay
        // fixed.
        return new BundleSerializedXml(alias, version, alias + ".unity3d", gif, null, "android", 1, "no");
    }

    [Fact]
    public void ConfigIsFetchedSavedAndReadWhileAFailedFetchOrABrokenFileGivesAnError()
    {
        Manager();
        float ratio = 0;
        // After the run the callback has received 0.2 and the text reads 20%, and the fetched file
        // is stored unchanged under the given local name.
        Play(xml.DataXmlLoad("http://config.example/prod/android.xml", "valrito_android.xml", bar, text, 0, v => ratio = v));
        Assert.False(xml.IsError);
        Assert.Equal(0.2f, ratio);
        Assert.Equal("20%", text.text);
        Assert.Equal(File.ReadAllText(ContentFile("prod/android.xml")), File.ReadAllText(DataFile("valrito_android.xml")));
        XmlSetSerialized config = xml.LoadXmlData(DataFile("valrito_android.xml"));
        Assert.Equal(Files, config.prod);
        Assert.Equal(new[] { "Journal 1", "Journal 2" }, config.Journal.Select(j => j.name));

        // A URL with nothing behind it must set IsError and leave no local file.
        Play(xml.DataXmlLoad("http://config.example/prod/missing.xml", "missing.xml", bar, text, 0, v => ratio = v));
        Assert.True(xml.IsError);
        Assert.False(File.Exists(DataFile("missing.xml")));

        // IsError is still set from the previous run, so it is cleared here to show that the parse
        // failure alone sets it again.
        xml.IsError = false;
        // Truncated XML: LoadXmlData returns null rather than throwing, and flags the error.
        File.WriteAllText(DataFile("broken.xml"), "<ValritoApp id=");
        Assert.Null(xml.LoadXmlData(DataFile("broken.xml")));
        Assert.True(xml.IsError);
    }

    [Fact]
    public void MarkerDatabaseIsSavedInTheDataFolderAndAPathOutsideItIsRefused()
    {
        Manager();
        string[] urls = { Files + "markers/ValritoPlus.xml", Files + "markers/ValritoPlus.dat" };
        // The two URLs pair with the two local names by index. With a start of 0.2 the text ends
        // at 100%, and link holds the first URL afterwards.
        Play(xml.DataBaseMarkerLoad(urls, new[] { "/ValritoPlus.xml", "/ValritoPlus.dat" }, bar, text, 0.2f, v => { }));
        Assert.False(xml.IsError);
        Assert.Equal("100%", text.text);
        Assert.Equal(urls[0], xml.link);
        Assert.Equal(File.ReadAllText(ContentFile("files/markers/ValritoPlus.xml")), File.ReadAllText(DataFile("ValritoPlus.xml")));
        Assert.Equal("DAT", File.ReadAllText(DataFile("ValritoPlus.dat")));

        // A local name that climbs out with .. is refused: the error is set and nothing is written
        // beside the data folder. Null bar and text are accepted.
        Play(xml.DataBaseMarkerLoad(new[] { urls[1] }, new[] { "/../outside.dat" }, null, null, 0, v => { }));
        Assert.True(xml.IsError);
        Assert.False(File.Exists(Path.Combine(Data, "..", "outside.dat")));
    }

    [Fact]
    public void ResourceIsSavedUnderTheExtensionOfItsType()
    {
        Manager();
        // The same source file is fetched once per type. The saved name is the given base name
        // plus the extension of the type, whatever the URL's own extension, and the bytes match
        // the source.
        foreach (var (type, extension) in new[] { (TypeUrl.Gif, ".gif"), (TypeUrl.Video, ".mp4"), (TypeUrl.Image, ".jpg"), (TypeUrl.Model, ".FBX") })
        {
            Play(xml.LoadResources(Files + "cover1.gif", "cover1", bar, text, type, 0, v => { }));
            Assert.False(xml.IsError);
            Assert.Equal(File.ReadAllBytes(ContentFile("files/cover1.gif")), File.ReadAllBytes(DataFile("cover1" + extension)));
        }
        Play(xml.LoadResources(Files + "none.gif", "none", bar, text, TypeUrl.Gif, 0, v => { }));
        Assert.True(xml.IsError);
    }

    [Fact]
    public void BundlesOfTheSavedListAreKeptAddedOrFlaggedByVersionAndAPathOutsideTheDataFolderIsAnError()
    {
        Manager();
        File.WriteAllText(DataFile("game.unity3d"), "OLD");
        File.WriteAllText(DataFile("model_3dms.unity3d"), "OLD");
        // The saved list has cover1 at version 1 with nothing on disk. The new list drops cover1,
        // raises model_3dms to version 2 and keeps game at version 1.
        var saved = new List<BundleSerializedXml> { Bundle("cover1", 1, "cover1.gif"), Bundle("game", 1), Bundle("model_3dms", 1) };
        var list = new List<BundleSerializedXml> { Bundle("model_3dms", 2), Bundle("game", 1) };
        float ratio = 0;
        Play(xml.DownloadBundles(list, saved, bar, text, 0, v => ratio = v));

        // Afterwards list also holds the saved cover1, in the order cover1, game, model_3dms.
        // cover1 and its gif are fetched. game stays OLD because its version matches, and
        // model_3dms also stays OLD while IsVersion records the newer version.
        Assert.Equal(new[] { "cover1", "game", "model_3dms" }, list.Select(b => b.alias));
        Assert.Equal(File.ReadAllBytes(ContentFile("files/cover1.unity3d")), File.ReadAllBytes(DataFile("cover1.unity3d")));
        Assert.Equal(File.ReadAllBytes(ContentFile("files/cover1.gif")), File.ReadAllBytes(DataFile("cover1.gif")));
        Assert.Equal("OLD", File.ReadAllText(DataFile("game.unity3d")));
        Assert.Equal("OLD", File.ReadAllText(DataFile("model_3dms.unity3d")));
        Assert.True(xml.IsVersion);
        Assert.False(xml.IsError);

        // With no saved list and the extra arguments 1 and ../, the target lies outside the data
        // folder. The error is set, IsVersion is cleared, and nothing lands one level up.
        Play(xml.DownloadBundles(new List<BundleSerializedXml> { Bundle("game", 1) }, null, bar, text, 0, v => ratio = v, 1, "../"));
        Assert.True(xml.IsError);
        Assert.False(xml.IsVersion);
        Assert.False(File.Exists(Path.Combine(Data, "..", "game.unity3d")));
    }

    [Fact]
    public void XmlCreatorWritesTheSampleConfigWithItsTwoJournals()
    {
        // XmlCreator writes under Application.dataPath/Resources, so this folder is created first
        // for the write to succeed.
        Directory.CreateDirectory(Path.Combine(Data, "Assets", "Resources"));
        Host.Scene(() =>
        {
            new GameObject("Xml").AddComponent<XmlManagerArLib>();
            new GameObject("Creator").AddComponent<XmlCreator>();
        });
        // One frame lets the creator's start code run and write the file.
        Host.Frame();
        XElement config = XDocument.Load(Path.Combine(Application.dataPath, "Resources", "valrito.xml")).Root;
        Assert.Equal("ValritoApp", config.Name.LocalName);
        Assert.EndsWith("ValritoPlus.xml", (string)config.Element("Info").Attribute("urlXmlMarker"));
        Assert.Equal(new[] { "Журнал 17", "Журнал 18" }, config.Descendants("Journal").Select(j => (string)j.Attribute("name")));
        // Bundle aliases are listed across both journals in document order.
        Assert.Equal(new[] { "17_1", "17_2", "18_1", "18_2" }, config.Descendants("Bundle").Select(b => (string)b.Attribute("alias")));
    }

    [Fact]
    public void LoadScriptReadsTheBundleManifestIntoItsDependencies()
    {
        // The manifest bundle sits at files/<platform folder>/<same name>, and RegisterBundle maps
        // that name to the manifest object that loading returns.
        Directory.CreateDirectory(ContentFile("files/android"));
        File.WriteAllText(ContentFile("files/android/android"), "MANIFEST");
        Host.RegisterBundle("android", "android", new AssetBundleManifest("game"));
        AppManager.base_url = Files;
        LoadScript load = null;
        Host.Scene(() => load = new GameObject("Load").AddComponent<LoadScript>());
        // Three frames let LoadScript fetch the bundle and read its manifest into Dependencies.
        Host.Run(3);
        Assert.Equal(new[] { "AssetBundleManifest" }, load.Dependencies);

        // On iOS the manifest is the one named after the iOS folder.
        Host.Reset(Data, "1.0", RuntimePlatform.IPhonePlayer);
        Directory.CreateDirectory(ContentFile("files/ios"));
        File.WriteAllText(ContentFile("files/ios/ios"), "MANIFEST");
        Host.RegisterBundle("ios", "ios", new AssetBundleManifest("game"));
        Host.Scene(() => load = new GameObject("Load").AddComponent<LoadScript>());
        Host.Run(3);
        Assert.Equal(new[] { "AssetBundleManifest" }, load.Dependencies);
    }
}
