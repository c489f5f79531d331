/*
 * Plain stand-ins for the plug-ins this project calls: UltimateJoystick (found by its name while
 * enabled; UpdatePositioning sizes it from the screen), GoogleAnalyticsV3 (the analytics service:
 * each hit is logged) and NPBinding's NotificationService (the push service: each call is logged).
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UltimateJoystick : MonoBehaviour
{
    internal static readonly List<UltimateJoystick> joysticks = new List<UltimateJoystick>();

    public string joystickName;
    public float joystickSize = 2.5f;
    public RectTransform joystickSizeFolder;

    void Awake() { joysticks.Add(this); }
    void OnDestroy() { joysticks.Remove(this); }

    public static UltimateJoystick GetJoystick(string joystickName)
    {
        return joysticks.FirstOrDefault(j => j != null && j.enabled && j.joystickName == joystickName);
    }

    public void UpdatePositioning()
    {
        float size = System.Math.Min(Screen.width, Screen.height) * joystickSize / 10;
        joystickSizeFolder.sizeDelta = new Vector2(size, size);
    }
}

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public void StartSession() { Debug.Log("GA StartSession"); }
    public void StopSession() { Debug.Log("GA StopSession"); }
    public void LogScreen(string title) { Debug.Log("GA LogScreen " + title); }
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) { Debug.Log("GA LogEvent " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value); }
}

public static class NPBinding
{
    public static NotificationService NotificationService { get; } = new NotificationService();
}

public class NotificationService
{
    public void RegisterForRemoteNotifications() { Debug.Log("RegisterForRemoteNotifications"); }
    public void UnregisterForRemoteNotifications() { Debug.Log("UnregisterForRemoteNotifications"); }
}
