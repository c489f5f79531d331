/*
 * Registers itself as the shared instance on Awake and, when a GoogleAnalyticsV3 component is
 * assigned, starts a session and logs a start screen and an event.
 */
using UnityEngine;
using ArLib;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    public GoogleAnalyticsV3 ga;

    void Awake()
    {
        Instance = this;
        GoogleAnalyticsInit();
    }

    void GoogleAnalyticsInit()
    {
        if (ga)
        {
            ga.StartSession();
            ga.LogScreen("GoogleAnalyticsV3 Start");
        }

        if (ga)
        {
            ga.LogEvent("Application", "Start", "Loaded", 1L);
        }
    }
}
