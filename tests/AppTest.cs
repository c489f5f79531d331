using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Xml.Linq;
using ArLib;
using Stubs;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test gets its own data folder and its own copy of the example's sample content, served by
// the content server stand-in that the app's addresses reach through the proxy setting.
public abstract class AppTest : IDisposable
{
    protected readonly string Data, Content;
    private readonly string root = Path.Combine(Path.GetTempPath(), "app-test-" + Guid.NewGuid().ToString("N"));
    private readonly ContentServer server;

    protected AppTest()
    {
        Content = Path.Combine(root, "content");
        Data = Path.Combine(root, "data");
        string sample = Path.Combine(AppContext.BaseDirectory, "content");
        foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(Content, Path.GetRelativePath(sample, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        server = new ContentServer(Content);
        GoOnline();
        Host.Reset(Data);
        AppManager.appStarted = false;
        AppManager.LoaderImage = AppManager.BorderImage = null;
    }

    public virtual void Dispose()
    {
        server.Dispose();
        Directory.Delete(root, true);
    }

    // Fetches fail as they do offline: the proxy address refuses connections.
    protected void GoOffline() { HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:1"); }
    protected void GoOnline() { HttpClient.DefaultProxy = new WebProxy(server.Url); }

    // Fetches fail as they do when no name resolves (a label this long is refused before any lookup).
    protected void LoseNameResolution() { HttpClient.DefaultProxy = new WebProxy("http://" + new string('x', 70) + ".invalid"); }

    protected string DataFile(string name) { return Path.Combine(Data, name); }
    protected string ContentFile(string name) { return Path.Combine(Content, name); }

    // Edits the served config (or another served XML file) in place.
    protected void EditContent(string name, Action<XElement> edit)
    {
        XDocument doc = XDocument.Load(ContentFile(name));
        edit(doc.Root);
        doc.Save(ContentFile(name));
    }

    // A downloaded bundle: its file in the data folder, holding a prefab of its name.
    protected GameObject Bundle(string alias, params Type[] components)
    {
        GameObject prefab = Host.Prefab(alias);
        foreach (Type component in components) prefab.AddComponent(component);
        Host.RegisterBundle(alias + ".unity3d", alias + ".ios", prefab);
        File.WriteAllText(DataFile(alias + ".unity3d"), alias);
        return prefab;
    }

    // Plays the preloader with the privacy notice already accepted, up to the main menu.
    protected Scenes.Main StartApp()
    {
        PlayerPrefs.SetInt("NewGame", 1);
        Scenes.Main main = null;
        SceneManager.sceneLoaded += (scene, mode) => main = Scenes.BuildMain();
        Scenes.BuildPreloader();
        Assert.True(Host.RunUntil(() => main != null));
        Host.Run(2);
        return main;
    }
}
