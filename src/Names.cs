/*
 * Holds two name strings and one shared one-second WaitForSeconds.
 */
using UnityEngine;

public static class Names
{
    public const string IntroScene = "IntroScene";
    public const string AdsManager = "AdsManager";
    public static readonly WaitForSeconds waitOneSec = new WaitForSeconds(1);
}
