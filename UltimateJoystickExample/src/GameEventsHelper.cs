/*
 * Extends ArLib.GameEvents with four public UltimateJoystick fields for other code to assign.
 */
using UnityEngine;

public class GameEventsHelper : ArLib.GameEvents
{
    public UltimateJoystick joystic;
    public UltimateJoystick joysticSecond;
    public UltimateJoystick joysticThird;
    public UltimateJoystick joysticFourth;
}
