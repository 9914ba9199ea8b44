/*
 * Turns input into actions every frame and physics step. Update reads named inputs and raw keys:
 * plain mappings fire their action on key down, while sustained ones only record pressed and a
 * sustainUntil deadline. FixedUpdate sends the horizontal Walk axis to moveAction or the turn
 * action, then fires each sustained mapping whose effective press holds. Both methods stop while
 * time is frozen or controls are disabled.
 */
using UnityEngine;
using System;

using static bellafen.Input.Switch;
using bellafen.Workbench;

public class ControlBehavior : WightBehavior
{
    [WightAction]
    public string moveAction;
    
    [WightAction]
    public string turnInsteadOfMoveAction = "turn";
    /// <summary>
    /// Window after a move starts in which an object at rest facing away from the input turns
    /// instead of moving.
    /// </summary>
    public float turnInsteadOfMoveDelay = 0.1f;

    /// <summary>
    /// A tap shorter than this keeps using the last nonzero input: press at 1.0, release at 1.05,
    /// minMoveTime 0.1, and movement continues until 1.1.
    /// </summary>
    public float minMoveTime = 0.1f;

    public ActionInputMapping[] inputs;
    public KeyInputMapping[] keys;

    #region Internal State

    protected Vector3 lastMove;
    protected Vector3 lastInput;

    protected float moveStartTime;
    protected bool turnInsteadOfMove;
    
    [HelperAttribute] protected SpatialHelper spatial;
    [HelperAttribute] protected ControlHelper controls;
    [HelperAttribute] protected GroundingHelper grounding;

    #endregion

    protected void Update()
    {
        if (!IsInitialized || Time.timeScale == 0 || !controls.enabled) {
            return;
        }

        foreach (var input in inputs) {
            if (input.sustainTime > 0) {
                input.pressed = Board.GetKey(InputManager.inputNames[input.inputName]);
                // The deadline is set only on the first pressed frame and cleared on release,
                // unless sustainAfterRelease keeps it until it passes.
                if (input.pressed && input.sustainUntil == 0) {
                    input.sustainUntil = Time.time + input.sustainTime;
                } else if (!input.pressed) {
                    if (!input.sustainAfterRelease || Time.time >= input.sustainUntil) {
                        input.sustainUntil = 0;
                    }
                }
            } else {
                if (Board.GetKeyDown(InputManager.inputNames[input.inputName])) {
                    Core.ExecuteAction(input.action, this);
                }
            }
        }

        // While paused, key mappings are cleared and skipped; named inputs above are still read.
        if (Board.IsPaused) {
            foreach (var key in keys) {
                key.pressed = false;
            }
            return;
        }

        foreach (var key in keys) {
            if (key.sustainTime > 0) {
                key.pressed = Input.GetKey(key.key);
                if (key.pressed && key.sustainUntil == 0) {
                    key.sustainUntil = Time.time + key.sustainTime;
                } else if (!key.pressed) {
                    if (!key.sustainAfterRelease || Time.time >= key.sustainUntil) {
                        key.sustainUntil = 0;
                    }
                }
            } else {
                if (Input.GetKeyDown(key.key)) {
                    Core.ExecuteAction(key.action, this);
                }
            }
        }
    }

    protected void FixedUpdate()
    {
        if (!IsInitialized || Time.timeScale == 0 || !controls.enabled) {
            return;
        }

        // Apply move parameters
        if (!string.IsNullOrEmpty(moveAction)) {
            var x = Board.GetLinear("Walk");
            var move = Vector3.right * x;

            // moveStartTime marks motion starting from rest, and both minMoveTime and the turn
            // window count from it.
            if (move.x != 0 && lastMove.x == 0) {
                moveStartTime = Time.time;
            }

            if (move.x == 0 && moveStartTime + minMoveTime > Time.time) {
                move = lastInput;
            }

            if (x > 0 && move.x < 0 || x < 0 && move.x > 0) {
                move.x = 0.0001f * Math.Sign(move.x);
                Core.ExecuteAction(moveAction, this, move);
            } else if (move.sqrMagnitude > 0) {
                // Turning needs ground-relative speed below 1 and an open turn window; once
                // turnInsteadOfMove is set, turn keeps being chosen while those hold, until x
                // returns to zero.
                if (grounding.RelativeVelocity.sqrMagnitude < 1 && moveStartTime + turnInsteadOfMoveDelay > Time.time
                    && (turnInsteadOfMove || spatial.CurrentDirection() != spatial.GetHorizontalDirection(move))) {
                    turnInsteadOfMove = true;
                    Core.ExecuteAction(turnInsteadOfMoveAction, this, move);
                } else {
                    turnInsteadOfMove = false;
                    Core.ExecuteAction(moveAction, this, move);
                }
            }

            lastMove = move;
            if (lastMove.x != 0) {
                lastInput = move;
            } else {
                turnInsteadOfMove = false;
            }

            if (move.x != 0) {
                spatial.UpdateActionDirection(move);
            }
        }

        foreach (var input in inputs) {
            if (input.sustainTime > 0) {
                bool pressed = input.pressed;
                // With a finite sustainTime the action fires only until sustainUntil, or after
                // release up to it with sustainAfterRelease; with infinite sustainTime the raw
                // pressed state decides. Example: sustainTime 0.5 pressed at 2.0 fires each step
                // only up to 2.5, even if held longer.
                if (!float.IsPositiveInfinity(input.sustainTime)) {
                    if (pressed && Time.time > input.sustainUntil) {
                        pressed = false;
                    } else if (!pressed && input.sustainAfterRelease && Time.time < input.sustainUntil) {
                        pressed = true;
                    }
                }
                if (pressed) {
                    Core.ExecuteAction(input.action, this);
                }
            }
        }

        foreach (var key in keys) {
            if (key.sustainTime > 0) {
                bool pressed = key.pressed;
                if (!float.IsPositiveInfinity(key.sustainTime)) {
                    if (pressed && Time.time > key.sustainUntil) {
                        pressed = false;
                    } else if (!pressed && key.sustainAfterRelease && Time.time < key.sustainUntil) {
                        pressed = true;
                    }
                }
                if (pressed) {
                    Core.ExecuteAction(key.action, this);
                }
            }
        }
    }

    /// <summary>
    /// sustainUntil and pressed are runtime state written in Update and read in FixedUpdate.
    /// </summary>
    [Serializable]
    public class ActionInputMapping
    {
        public InputName inputName;

        [WightAction]
        public string action;

        public float sustainTime;
        public bool sustainAfterRelease;
        [NonSerialized] public float sustainUntil;

        [NonSerialized] public bool pressed;
    }

    [Serializable]
    public class KeyInputMapping
    {
        public string key;

        [WightAction]
        public string action;

        public float sustainTime;
        public bool sustainAfterRelease;
        [NonSerialized] public float sustainUntil;

        [NonSerialized] public bool pressed;
    }

}
