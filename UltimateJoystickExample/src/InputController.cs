using System;
using UnityEngine;

/// <summary>
/// Polls the input once a frame and reports the back button (Escape on Android).
/// </summary>
public static class InputController
{
    public static Action BackButtonTapped;

    public static void UpdateInput()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && BackButtonTapped != null)
        {
            BackButtonTapped();
        }
    }
}
