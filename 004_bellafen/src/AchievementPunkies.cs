using UnityEngine;

/// <summary>
/// Rewards finishing a level that contains punkies without being healed by one.
/// </summary>
public class AchievementPunkies : Achievement
{
    public GameObject punkiePrefab;

    private System.Type punkieType;
    private bool eatenPunkie, hasPunkies;


    protected override void OnEnable()
    {
        if (punkiePrefab != null) {
            Component[] comps = punkiePrefab.GetComponents<Component>();
            foreach (Component comp in comps) {
                // The type is found by name from the prefab's components, so this needs no direct
                // reference to the Punkie class.
                if (comp.GetType().Name == "Punkie") {
                    punkieType = comp.GetType();
                    break;
                }
            }
        }

        if (punkieType == null) {
            enabled = false;
            return;
        }

        base.OnEnable();

        UpdateConsumers(true);
        LookForPunkies();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        UpdateConsumers(false);
    }

    protected override void OnLevelWasLoaded()
    {
        base.OnLevelWasLoaded();

        LookForPunkies();
    }

    // Wait - are there any punkies?
    private void LookForPunkies()
    {
        // Prevent this from registering a success in the intro level.
        // Doing this here, because cutscene manager will not have initialized
        //  in the OnLevelWasLoaded callback chain. It's a hack, but whatever..
        CutsceneManager cutMgr = FindObjectOfType<CutsceneManager>();
        // When a CutsceneManager exists, the level counts as having no punkies, so it can never
        // reward.
        if (cutMgr != null) {
            hasPunkies = false;
            return;
        }

        // Look for the punkie entity every level.
        if (punkieType != null) {
            hasPunkies = FindObjectOfType(punkieType) != null;
        } else {
            hasPunkies = false;
        }

    }

    private void UpdateConsumers(bool register)
    {
        GlobalEvents.Bus.Consume<HitpointsEventArgs>("HITPOINTS_INCREASED", OnHitpointsIncreased, register);
        GlobalEvents.Bus.Consume<LoadLevelEventArgs>("WILL_LOAD_LEVEL", OnWillLoadLevel, register);
    }


    // Check if the player gained healed from a punkie.
    protected void OnHitpointsIncreased(System.Object sender, HitpointsEventArgs args)
    {
        // Use local data.
        if (IsAchieved || !CanBeAchieved) {
            return;
        }

        if (args.HurtSender == null) {
            return;
        }

        // Catch healing: is sender a punkie?
        if (args.HurtType != HurtType.Healing || !args.HurtSender.gameObject.Is("Punkie")) {
            return;
        }

        // The sender is cast directly; a non-WightCore sender throws here.
        WightCore playerCore = (WightCore) sender;
        if (!playerCore.gameObject.Is("Player")) {
            return;
        }

        eatenPunkie = true;
    }

    private void OnWillLoadLevel(System.Object sender, LoadLevelEventArgs args)
    {
        // Check if we should achieve when a new level is started.
        if (hasPunkies && !eatenPunkie && args.Trigger == LoadLevelTrigger.StartNew) {
            Achieved();
        }

        // Reset for next level load.
        if (args.Trigger != LoadLevelTrigger.Restart) {
            eatenPunkie = false;
        }
    }
}
