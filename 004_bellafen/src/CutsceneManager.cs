using UnityEngine;

/// <summary>
/// Marks a scene that plays as a cutscene (the intro): IdleDetection never returns to the title
/// from it, and AchievementPunkies counts it as a level without punkies.
/// </summary>
public class CutsceneManager : MonoBehaviour
{
}
