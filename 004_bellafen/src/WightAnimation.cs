using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

#region Delegates

/// <summary>
/// Definition of animation clips on an animation def.
/// </summary>
[System.Serializable]
public class AnimationClipDef {
	/// <summary>
	/// The name of the animation.
	/// </summary>
	public string animation;
	/// <summary>
	/// Allows disabling separate animations.
	/// </summary>
	public bool enabled = true;
	/// <summary>
	/// Allows changing the speed for separate animations.
	/// </summary>
	public float speed = 1f;
}

/// <summary>
/// Definition of the animation to be played.
/// </summary>
[System.Serializable]
public class AnimationDef {
	public AnimationClipDef[] animations;
    public AnimationConfig.SetupType setup;

    public bool HasAnimations {
        get {
            // Present but all disabled clips count as having no animations.
            return animations != null && animations.Any(d => d.enabled);
        }
    }
}
#endregion

/// <summary>
/// The logic of the animation helper.
/// </summary>
public class AnimationHelper : WightHelper {
    #region Handlers and Selectors

    /// <summary>
    /// A method that handles the playing of an animation.
    /// </summary>
    /// <param name="setup">The setup to use</param>
    /// <param name="data">The data created at first play</param>
    /// <param name="stateChanged">If this play changed the state</param>
    /// <param name="args">Arbitrary arguments to play</param>
    public delegate void Handler(AnimationConfig.SetupConfig setup, 
        AnimationData data, bool stateChanged, Hashtable args = null);
    /// <summary>
    /// A method that selects an animation clip from a list of clips.
    /// </summary>
    /// <param name="states">The states to select from</param>
    /// <param name="args">Arbitrary arguments</param>
    /// <returns>The selected clip</returns>
    public delegate AnimationClipDef Selector(AnimationClipDef[] states, Hashtable args = null);

    /// <summary>
    /// The available handlers.
    /// </summary>
    public enum HandlerType {
        Undefined = 0,
        Restart = 1,
        Play = 2,
        Stop = 3,
        PlayOnce = 4,
        Step = 5,
    }

    /// <summary>
    /// The available selectors.
    /// </summary>
    public enum SelectorType {
        Random = 0,
        Velocity = 1,
    }

    /// <summary>
    /// Data for an animation Play
    /// </summary>
    public class AnimationData {
        public AnimationDef definition;
        public AnimationClipDef selectedClip;
        public AnimationState selectedState;
        public AnimationState lastSelectedState;
    }
    #endregion
    #region Variables

    /// <summary>
    /// Increasing ids let a delayed stop check whether a newer play of the same state has replaced
    /// it.
    /// </summary>
    protected uint coroutineId = 0;

	protected AnimationConfig config;
	protected Animation animation;
	
	protected AnimationContainer container;
	
	[Helper]
	protected BoneHelper bones;
	[Helper]
	protected SpatialHelper spatial;
	
    protected Dictionary<SelectorType, Selector> selectorMapping = new Dictionary<SelectorType, Selector>();
    protected Dictionary<HandlerType, Handler> handlerMapping = new Dictionary<HandlerType, Handler>();

    protected Dictionary<AnimationState, uint> endCoroutines = new Dictionary<AnimationState, uint>();

	/// <summary>
	/// Overwrite is None, so competing weight tweens on a state must be stopped or finished
	/// explicitly through ClearFades or Stop.
	/// </summary>
	protected Bellafen.Tweener.ITweenGroup tweenGroup = 
		Bellafen.Tweener.Animate.Group()
			.Overwrite(Bellafen.Tweener.TweenOverwrite.None)
			.Ease(Bellafen.Tweener.Easing.Linear);
	
    #endregion
    #region Setup

    /// <summary>
    /// Initialize the animation helper.
    /// </summary>
    public AnimationHelper() {
        selectorMapping[SelectorType.Random] = SelectorRandom;
        selectorMapping[SelectorType.Velocity] = SelectorVelocity;

        handlerMapping[HandlerType.Restart] = HandlerRestart;
        handlerMapping[HandlerType.Play] = HandlerPlay;
        handlerMapping[HandlerType.Stop] = HandlerStop;
        handlerMapping[HandlerType.PlayOnce] = HandlerPlayOnce;
        handlerMapping[HandlerType.Step] = HandlerStep;
    }

    #endregion
    #region Processing

    public AnimationData PlayOnce(AnimationDef def, Hashtable args = null, AnimationData data = null) {

        if (def.animations == null || def.animations.Length == 0) {
            return null;
        }

        if (!CheckConditions()) {
            return null;
        }

        var setup = FindSetup(def.setup);

        var handler = setup.handler == HandlerType.Undefined ? 
            new Handler(HandlerPlayOnce) : handlerMapping[setup.handler];
        return PlayInternal(def, setup, handler, args, data);
    }

    public AnimationData Play(AnimationDef def, bool restart = true, Hashtable args = null, AnimationData data = null) {

        if (def.animations == null || def.animations.Length == 0) {
            return null;
        }

        if (!CheckConditions()) {
            return null;
        }

        var setup = FindSetup(def.setup);

        var handler = setup.handler == HandlerType.Undefined ? 
            (restart ? new Handler(HandlerRestart) : new Handler(HandlerPlay)) : handlerMapping[setup.handler];
        return PlayInternal(def, setup, handler, args, data);
    }

    public void Stop(AnimationData data, Hashtable args = null) {

        if (data == null || data.selectedState == null || !data.selectedState.enabled) {
            return;
        }

        if (!CheckConditions()) {
            return;
        }

        var setup = FindSetup(data.definition.setup);

        HandlerStop(setup, data, false, args);
    }

    public float GetLength(AnimationData data, bool includeFadeout = false) {
        if (data != null && data.selectedState != null) {
            float length = data.selectedState.length;
            if (!includeFadeout) {
                // Subtracting the fade-out gives the time until the fade starts; a negative result
                // is possible when the fade is longer than the clip.
                length -= FindSetup(data.definition.setup).fadeOutTime;
            }
            return length * SpeedFactor(data.selectedState.speed);
        }
        return 0f;
    }

    /// <summary>
    /// Checks some conditions for playing an animation.
    /// </summary>
    /// <returns>If the animation can be played</returns>
    protected bool CheckConditions() {

        if (!IsLoaded) {
            return false;
        }
        
        if (animation == null) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Bootstrap the helper.
    /// </summary>
    /// <param name="core">The parent core</param>
    public override void Bootstrap(WightCore core) {
        base.Bootstrap(core);

        config = new AnimationConfig();

        // Only direct children are searched, and the first Animation found is used.
        foreach (Transform child in Core.transform) {
            animation = child.GetComponent<Animation>();
            if (animation != null) {
                break;
            }
        }

        container = UnityEngine.Object.FindObjectOfType(typeof(AnimationContainer)) as AnimationContainer;
    }
    /// <summary>
    /// Initialize the helper.
    /// </summary>
    public override void Initialize() {
        base.Initialize();

        // drop all existing animations on the object
        // http://forum.unity3d.com/viewtopic.php?t=40283
        if (animation != null) {
            animation.Stop();
            // Zeroed weights keep clips that play automatically from blending in.
            foreach (AnimationState state in animation) {
                state.weight = 0f;
            }
        }
    }

    /// <summary>
    /// Unload the helper.
    /// </summary>
    public override void Unload() {
        base.Unload();

        tweenGroup.Stop();
    }
    #endregion
    #region Play

    protected AnimationData PlayInternal
    (AnimationDef def, AnimationConfig.SetupConfig setup, Handler handler, 
        Hashtable args = null, AnimationData data = null) {
        
        if (data == null) {
		    data = new AnimationData();
			data.definition = def;
		}

        AnimationClipDef selectedClip = null;
        // When every clip is disabled, no clip is selected and the state becomes null, which stops
        // passing through the handler guards.
        if (def.HasAnimations) {
            selectedClip = SelectClip(setup.selector, def.animations, args);
        }

        AnimationState state = null;
		if (selectedClip != null) {
		    state = FindState(selectedClip.animation, setup.reuseStates);
		}

		bool stateChanged = false;
		// The previous state is kept as lastSelectedState so Step can cross-fade between the two.
		if (state != data.selectedState) {
			stateChanged = true;
			if (state != null) {
			    SetupState(setup, state);
			}
			
			data.selectedClip = selectedClip;
			data.lastSelectedState = data.selectedState;
			data.selectedState = state;
		}

        handler(setup, data, stateChanged, args);

        return data;
    }

    /// <summary>
    /// Find the corresponding animation setup.
    /// </summary>
    /// <returns>The corresponding animation setup</returns>
    /// <param name="setupType">The type of the setup</param>
    protected AnimationConfig.SetupConfig FindSetup(AnimationConfig.SetupType setupType) {
        AnimationConfig.SetupConfig setup = null;
        // An unconfigured setup type gets default settings instead of failing.
        if (!config.setups.ContainsKey(setupType)) {
			setup = new AnimationConfig.SetupConfig();
		} else {
		    setup = config.setups[setupType];
		}
		return setup;
	}
	
	/// <summary>
	/// Select an animation clip from multiple options.
	/// </summary>
	/// <returns>The selected clip or null when it failed</returns>
	/// <param name="selectorType">The method to use for selection</param>
	/// <param name="animations">The available clips</param>
	/// <param name="args">Optional arguments</param>
	protected AnimationClipDef SelectClip(SelectorType selectorType, AnimationClipDef[] animations, Hashtable args = null) {
        
		AnimationClipDef selectedClip = null;
        // A single disabled clip gives null; two or more go through the selector.
        if (animations.Length == 1 && animations[0].enabled) {
            selectedClip = animations[0];
        } else if (animations.Length > 1) {
            selectedClip = selectorMapping[selectorType] (animations, args);
        }

        return selectedClip;
	}

	/// <summary>
	/// Find the state for the corresponding animation.
	/// </summary>
	/// <returns>The state or null if not found</returns>
	/// <param name="name">The name of the animation</param>
	/// <param name="reuseState">If an already used state should be reused, or if a copy should be created</param>
	protected AnimationState FindState(string name, bool reuseState) {

		// search animation directly on the object
		if (animation[name] != null) {
			if (reuseState) {
				return animation[name];
			}
			
			// search for an unused clip with this name
			string clipName = name;
			int suffix = 1;
			// Scans name_2, name_3 and so on until it finds a slot that is free or disabled, so
			// overlapping plays of one clip get separate states.
			while (animation[clipName] != null && animation[clipName].enabled) {
				suffix++;
				clipName = name + "_" + suffix;
			}
			
			// create a copy of the clip if we didn't find one
			if (animation[clipName] == null) {
				animation.AddClip(animation[name].clip, clipName);
				// New copies start silent and are faded in by the handler.
				animation[clipName].weight = 0f;
			}
			
			return animation[clipName];
		}

		// search in Animation Container
		if (container != null) {
			foreach (AnimationClip clip in container.clips) {
				
				// skip null clips (can happen if they were deleted)
				if (clip == null) {
					continue;
				}
				
				// skip clips with wrong name
				if (clip.name != name) {
					continue;
				}

				// Clips from the container are added under their own name, so later lookups find
				// them on the object directly.
				animation.AddClip(clip, clip.name);
				animation[name].weight = 0f;
				return animation[name];
			}
		}

		return null;
	}
	
	/// <summary>
	/// Setup a state for playback.
	/// </summary>
	/// <param name="setup">The setup to use</param>
	/// <param name="state">The state</param>
	protected void SetupState(AnimationConfig.SetupConfig setup, AnimationState state) {
		
		state.enabled = setup.enabled;
		state.layer = setup.layer;
		state.speed = setup.speed;
		state.wrapMode = setup.wrapMode;
        
        if (setup.mixing != null) {
            foreach (var boneName in setup.mixing) {
                var bone = bones.GetBone(boneName);
                if (bone != null) {
                    state.AddMixingTransform(bone);
                }
            }
        }
	}

    public AnimationClipDef SelectorRandom(AnimationClipDef[] states, Hashtable args = null) {
		int iterations = 0;
		AnimationClipDef randomState;
		// Gives up after 100 tries and may then return a disabled clip.
		do {
			randomState = states[UnityEngine.Random.Range(0, states.Length)];
			iterations++;
		} while (!randomState.enabled && iterations < 100);

		return randomState;
	}

    public AnimationClipDef SelectorVelocity(AnimationClipDef[] states, Hashtable args = null) {
        // Without a "speedsteps" float[] in args, velocity selection returns nothing.
        if (args == null || !args.ContainsKey("speedsteps")) {
            return null;
        }
		var speedSteps = (float[])args["speedsteps"];
		
		float speed = Math.Abs(spatial.RootVelocity().x);

		// Each speed step passed by the root x speed moves one enabled clip further; the first
		// step above the speed selects the last clip reached, for example steps {1,3} at speed 2
		// pick the first enabled clip.
		int index = -1;
		for (int i = 0; i < speedSteps.Length; i++) {
			if (speedSteps[i] > speed) {
				
				// search for animation closest to the desired speed
				for (; index >= 0; index--) {
					if (states[index].enabled) {
						return states[index];
					}
				}
				
				// next speed if nothing found
				return null;
			}
			
			do {
				index++;
			} while (index < states.Length && !states[index].enabled);
			
			// speed up to a certain point than slow down again
			if (index == states.Length) {
				return null;
			}
		}
		
		// Speeds above every step use the last enabled clip.
		index = states.Length - 1;
		for (; index >= 0; index--) {
			if (states[index].enabled) {
				return states[index];
			}
		}
		
		return null;
	}
	
	#endregion
	#region Handler

    /// <summary>
	/// Restart an animation.
	/// </summary>
	/// <param name="setup">The setup to use</param>
	/// <param name="data">The data holding the state to play</param>
	/// <param name="stateChanged">If the state changed</param>
    public void HandlerRestart(AnimationConfig.SetupConfig setup, AnimationData data, bool stateChanged, Hashtable args = null) {

        var state = data.selectedState;
        if (state == null) {
            return;
        }

        state.enabled = true;
        // Clip speed multiplies the setup speed, so 2 times 0.5 gives 1.
        state.speed = setup.speed * data.selectedClip.speed;
        state.time = 0f;
        state.weight = 0f;
        
        ClearFades(state, setup);

        // Fade time is scaled by 1/speed: a 0.2s fade at speed 2 takes 0.1s.
        float fadeTime = setup.fadeInTime * SpeedFactor(state.speed);
        if (fadeTime > 0f) {
            tweenGroup.To<float>(state, fadeTime, "weight", 1f);
        } else {
            state.weight = 1f;
        }
    }

    /// <summary>
	/// Plays an animation if it isn't already playing.
	/// </summary>
	/// <param name="setup">The setup to use</param>
	/// <param name="data">The data holding the state to play</param>
	/// <param name="stateChanged">If the state changed</param>
    public void HandlerPlay(AnimationConfig.SetupConfig setup, AnimationData data, bool stateChanged, Hashtable args = null) {

        var state = data.selectedState;
        if (state == null) {
            return;
        }

        // play only if not already playing
        if (state.enabled && state.weight > 0f) {
            return;
        }

        // delegate to restart
        HandlerRestart(setup, data, stateChanged, args);
    }

    /// <summary>
	/// Stops a playing animation.
	/// </summary>
	/// <param name="setup">The setup to use</param>
	/// <param name="data">The data holding the state to stop</param>
	/// <param name="stateChanged">If the state changed</param>
    public void HandlerStop(AnimationConfig.SetupConfig setup, AnimationData data, bool stateChanged, Hashtable args = null) {

		var state = data.selectedState;
		if (state == null) {
		    return;
		}

		// finish all previous tweens to avoid odd behaviours
		ClearFades(state, setup);
	
		// do fading out
		float fadeTime = setup.fadeOutTime * SpeedFactor(state.speed);
		if (fadeTime > 0f) {
			tweenGroup.Add(Bellafen.Tweener.Tween.To<float>(state, fadeTime, "weight", 0f)
				.OnComplete((sender, eventArgs) => {
                    // Disables the state only when the fade ran to its end, not when a new play
                    // cancelled it.
                    if (state != null && eventArgs.CompletedBy == Bellafen.Tweener.TweenCompletedBy.Complete) {
						state.enabled = false;
					}
				}));
		} else {
			state.weight = 0f;
			state.enabled = false;
		}
	
		// Clearing the data means the next play counts as a state change.
		data.selectedClip = null;
		data.selectedState = null;
		data.lastSelectedState = null;
    }
    
    /// <summary>
	/// Plays an animation once.
	/// </summary>
	/// <param name="setup">The setup to use</param>
	/// <param name="data">The data holding the state to play</param>
	/// <param name="stateChanged">If the state changed</param>
    public void HandlerPlayOnce(AnimationConfig.SetupConfig setup, AnimationData data, bool stateChanged, Hashtable args = null) {

        var state = data.selectedState;
        if (state == null) {
            return;
        }

        // play it
        HandlerRestart(setup, data, stateChanged, args);

        // get length of animation and remove fade out time
        float length = (state.length - setup.fadeOutTime) * SpeedFactor(state.speed) + setup.extraTime;
        
        // resume to current state
        if (length <= 0f) {
            HandlerStop(setup, data, stateChanged, args);
        } else {
            // A later play or ClearFades on the same state cancels this stop through the id check;
            // a play of another state with the same data leaves that state playing.
            Core.StartCoroutine(CallAfterDelay(length, state, () => {
                if (data.selectedState == state) {
                    HandlerStop(setup, data, stateChanged, args);
                }
            }));
        }
    }
    
    /// <summary>
	/// Step an animation. It is used to step the animation in
	/// response to Transform movements. The animation will step
	/// forward or backward depending on the passed xDistance argument.
	/// </summary>
	/// <param name="setup">The setup to use</param>
	/// <param name="data">The data holding the state to play</param>
	/// <param name="stateChanged">If the state changed</param>
    public void HandlerStep(AnimationConfig.SetupConfig setup, AnimationData data, bool stateChanged, Hashtable args = null) {
		var state = data.selectedState;
		var lastState = data.lastSelectedState;

		if (stateChanged) {
			// clear previously running tweens on both states
			if (lastState != null) {
				tweenGroup.Stop(lastState);
				tweenGroup.To<float>(lastState, setup.fadeOutTime, "weight", 0f);
			}
			if (state != null) {
				tweenGroup.Stop(state);
				tweenGroup.To<float>(state, setup.fadeInTime, "weight", 1f);
				
				// synchronize with previous state time
				if (lastState != null) {
					state.time = lastState.time;
				}
			}
		}

        // Step needs xDistance (float), sameDirection (bool) and stepRatio (float) in args;
        // without them the casts throw.
        var xDistance = (float)args["xDistance"];
        var sameDirection = (bool)args["sameDirection"];
        var stepRatio = (float)args["stepRatio"];

        // The state time advances by |x| times the ratio, backwards when the direction is
        // opposite.
        float weightedStep = Mathf.Abs(xDistance) * (sameDirection ? 1 : -1) * stepRatio;
        if (state != null) {
            state.time += weightedStep;
        }
        // A previous state that is still fading out keeps stepping so it stays in sync.
        if (lastState != null && lastState.enabled && lastState.weight > 0f) {
            lastState.time += weightedStep;
        }
	}

    /// <summary>
    /// Coroutine to call an action after a delay in seconds.
    /// </summary>
    /// <param name="delay">The delay to wait for</param>
    /// <param name="state">The state being played</param>
    /// <param name="callback">The callback to call</param>
    protected IEnumerator CallAfterDelay(float delay, AnimationState state, Action callback) {
        var myId = ++coroutineId;

        endCoroutines[state] = myId;

        yield return new WaitForSeconds(delay);

        if (!endCoroutines.ContainsKey(state) || endCoroutines[state] != myId) {
            yield break; // there is another coroutine now that is relevant
        }

        endCoroutines.Remove(state);

        callback();
    }

    protected void ClearFades(AnimationState state, AnimationConfig.SetupConfig setup) {

        // Stop freezes a fade at its current weight, while Finish jumps it to its target value.
        if (setup.dontFinishFades) {
            tweenGroup.Stop(state);
        } else {
            tweenGroup.Finish(state);
        }

        // Forgetting the entry also cancels a pending delayed stop for this state.
        endCoroutines.Remove(state);
    }
    #endregion
    #region Helpers

    /// <summary>
    /// Calculate the scale of an additional fade because of the change of
    /// the state's speed. Currently a simple `inverse proportional` calculation
    /// is used, but because of inaccuracies in fading, the inverse may be necessary.
    /// </summary>
    protected float SpeedFactor(float speed) {
        // Zero or negative speeds leave times unscaled, which avoids division by zero.
        if (speed > 0f) {
            return 1f / speed; // inverse proportional
        }

        return 1f;
    }
    #endregion
}
