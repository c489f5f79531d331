/*
 * Starts the app the way Unity's player would: the content server stand-in serves the sample
 * content, the app's own addresses reach it through the proxy setting, the preloader scene plays
 * (the privacy notice answered as a tap would), and the main menu is printed once it is shown.
 * Usage: dotnet run --project example [data folder]
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Stubs;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        // The data folder defaults to "data" under the working directory and is made absolute.
        string data = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
        using (var server = new ContentServer(Path.Combine(AppContext.BaseDirectory, "content")))
        {
            // Every HttpClient made after this goes through the local server, so the WWW fetches
            // of the app's own addresses get the sample content; it must be set before any
            // request.
            HttpClient.DefaultProxy = new WebProxy(server.Url);
            Host.Reset(data);
            Scenes.Main main = null;
            Scenes.Preloader preloader = Scenes.BuildPreloader();
            string shown = null;
            // Prints the preloader's progress text only when it differs from the last one printed.
            Action showProgress = () =>
            {
                if (preloader.helper.Texts.text != shown) Console.WriteLine("Loading " + (shown = preloader.helper.Texts.text));
            };
            // Fires when the preloader loads the next scene; building the main scene objects here
            // sets main, which ends the loop below.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                showProgress();
                main = Scenes.BuildMain();
            };
            // Runs at most 2000 frames; if main is still null afterwards, the preloader never
            // loaded the next scene.
            Host.RunUntil(() =>
            {
                if (main != null) return true;
                showProgress();
                if (preloader.helper.ImagePrivacyNotice.activeSelf)
                {
                    Console.WriteLine("Privacy notice shown: accepted");
                    // Answered on each frame the notice is shown, as a tap on accept would.
                    preloader.helper.AcceptedPrivacyNotice();
                }
                return false;
            });
            if (main == null)
            {
                Console.WriteLine("The main menu was not reached; see the log above.");
                return 1;
            }
            Host.StartCamera();
            // The camera starts only once the menu exists; 100 more frames run before the menu is
            // read.
            Host.Run(100);
            Console.WriteLine("Main menu, version " + main.popups.textVersion.text);
            foreach (JournalContainer journal in main.journalList.GetComponentsInChildren<JournalContainer>())
                Console.WriteLine("  Journal " + string.Join(" | ", journal.texts.Take(3).Select(t => t.text)) + (journal.newJournal.activeSelf ? " [new]" : ""));
            foreach (GiftContainer gift in main.giftList.GetComponentsInChildren<GiftContainer>())
                Console.WriteLine("  Gift " + gift.GetComponentInChildren<Text>().text + " (" + gift.GetComponent<Image>().sprite.name + ") " + gift.GiftSerialized.url);
            Console.WriteLine("  New journal badge: " + (main.newBadge.activeSelf ? "shown" : "hidden"));
            // The second Text under the panel, which is Text1 of its body as Scenes.Panel builds
            // it.
            Console.WriteLine("  New content panel: " + (main.newPanel.activeSelf ? main.newPanel.GetComponentsInChildren<Text>()[1].text : "hidden"));
            Console.WriteLine("  Gift badge: " + (main.giftBadge.activeSelf ? main.giftBadge.GetComponentInChildren<Text>().text : "hidden"));
            Console.WriteLine("  Markers: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<Vuforia.TrackableEventHandler>().Select(m => m.name)));
            return 0;
        }
    }
}
