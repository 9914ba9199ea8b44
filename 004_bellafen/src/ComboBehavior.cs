/*
 * Runs a sequence of actions from timed key presses. The first move fires on its key at any time,
 * and each later move must be pressed between delay and delay + window seconds after the previous
 * one; otherwise EndCombo resets and runs failAction. Example: delay 0.2, window 0.3, previous
 * move at 1.0: a press at 1.1 fails, a press from 1.2 to 1.5 succeeds, and after 1.5 the combo
 * fails without any input.
 */
using UnityEngine;
using System;

using bellafen.Workbench;

public class ComboBehavior : WightBehavior
{
    public Move[] combo;

    [WightAction]
    public string failAction;

    protected float lastMoveTime;

    protected int currentMove;

    protected void Update()
    {
        if (!IsLoaded || combo == null || combo.Length == 0) {
            return;
        }

        var current = combo[currentMove];

        if (currentMove == 0) {

            if (bellafen.Input.Switch.Board.GetKeyDown(InputManager.inputNames[current.input])) {
                ExecuteMove();
            }

        } else if (lastMoveTime + current.delay + current.window < Time.time) {

            EndCombo(false);

        } else if (lastMoveTime + current.delay <= Time.time) {

            if (bellafen.Input.Switch.Board.GetKeyDown(InputManager.inputNames[current.input])) {
                ExecuteMove();
            }

        } else if (bellafen.Input.Switch.Board.GetKeyDown(InputManager.inputNames[current.input])) {
            EndCombo(false);
        }
    }

    protected void ExecuteMove()
    {
        Core.ExecuteAction(combo[currentMove].action, this);
        currentMove++;
        lastMoveTime = Time.time;

        // Finishing the last move resets without running failAction.
        if (currentMove >= combo.Length) {
            EndCombo(true);
        }
    }

    protected void EndCombo(bool success)
    {
        currentMove = 0;
        lastMoveTime = 0;

        if (!success) {
            Core.ExecuteAction(failAction, this);
        }
    }

    [Serializable]
    public class Move
    {
        public InputName input;
        public float delay;
        public float window;

        [WightAction]
        public string action;
    }
}
