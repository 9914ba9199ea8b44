/*
 * Tracks which of a configured set of beasts have been killed and achieves once every entry is
 * marked defeated. The results are persisted as one "0"/"1" flag per beast under the BeastLog
 * storage key. On enable the log is rebuilt from allBeasts and the stored flags. Each
 * HITPOINTS_DEPLETED event from a WightCore is matched by the name of its child WightState object.
 * The log is saved on each new defeat and on disable.
 */
using System;
using UnityEngine;

public class AchievementDefeatAllBeasts : Achievement
{
    public GameObject[] allBeasts;

    private BeastEntry[] beastLog;
    public const string BEAST_LOG_KEY = "BeastLog";


    // Connect to achievement chain.

    protected override void OnEnable()
    {
        base.OnEnable();

        LoadLog();
        UpdateConsumers(true);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        SaveLog();
        UpdateConsumers(false);
    }

    protected void UpdateConsumers(bool register)
    {
        GlobalEvents.Bus.Consume<HitpointsEventArgs>("HITPOINTS_DEPLETED", OnHitpointsDepleted, register);
    }


    // Filter incremental hurts to death.

    protected void OnHitpointsDepleted(System.Object sender, HitpointsEventArgs args)
    {
        // Use local data.
        if (IsAchieved || !CanBeAchieved) {
            return;
        }

        WightCore npcCore = sender as WightCore;
        if (npcCore == null) {
            return;
        }

        WightState state = npcCore.GetComponentInChildren<WightState>();
        if (state == null) {
            return;
        }


        // Mark into your log, that you have defeated another beast.
        string stateName = state.gameObject.name;
        bool updated = false, checkedAll = true;
        // checkedAll stays true only if every entry not yet defeated matches this name. For
        // example, with beasts A and B where A is already flagged, killing B marks it and
        // achieves, while killing A again leaves B unmatched.
        for (int i = 0; i < beastLog.Length; ++i) {
            if (beastLog[i].hasDefeated) {
                continue;
            }

            if (beastLog[i].beastName == stateName) {
                beastLog[i].hasDefeated = true;
                updated = true;
            } else {
                checkedAll = false;
            }
        }

        if (updated) {
            SaveLog();
        }

        // Check if we're all there!
        if (checkedAll) {
            Achieved();
        }
    }



    // Logging functionality.

    protected void LoadLog()
    {
        // Initialize data first, in case file doesn't exist.
        beastLog = new BeastEntry[allBeasts.Length];
        for (int i = 0; i < beastLog.Length; ++i) {
            // A null slot keeps a null name, so it can only count as defeated through a stored
            // flag.
            if (allBeasts[i] == null) {
                continue;
            }
            beastLog[i].beastName = allBeasts[i].name;
        }

        // Check log.
        string data = Storage.GetValue(BEAST_LOG_KEY);
        if (!String.IsNullOrEmpty(data)) {
            string[] flags = data.Split(',');
            // Flags are matched by position, so reordering allBeasts shifts the stored results.
            // Surplus flags are ignored, and entries with no flag stay undefeated.
            for (int i = 0; i < flags.Length && i < beastLog.Length; ++i) {
                beastLog[i].hasDefeated = (flags[i] == "1");
            }            
        }
    }

    protected void SaveLog()
    {
        string[] flags = new string[beastLog.Length];
        for (int i = 0; i < beastLog.Length; ++i) {
            flags[i] = beastLog[i].hasDefeated ? "1" : "0";
        }
        // Three beasts with only the second defeated are stored as "0,1,0".
        Storage.SetValue(BEAST_LOG_KEY, flags.Join(","));
    }


    private struct BeastEntry
    {
        public string beastName;
        public bool hasDefeated;
    }
}
