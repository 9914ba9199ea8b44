/*
 * Two serializable enums with identical head-action values; only Headaction2 is public.
 */
using UnityEngine;

[System.Serializable]
enum Headaction
{
    Idle,
    ShakingNoNo,
    ShakingWater,
    Leaning,
    Burp
}
[System.Serializable]
public enum Headaction2
{
    Idle,
    ShakingNoNo,
    ShakingWater,
    Leaning,
    Burp
}
