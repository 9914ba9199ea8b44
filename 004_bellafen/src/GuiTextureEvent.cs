/*
 * Shows a texture as a prompt while the player is inside this object's trigger, by registering
 * with the GuiController on "_GUI", which then calls SetOrder each OnGUI pass. SetOrder runs a
 * timed state machine (inactive, delay, attack, decay, sustain, release, done) that blends the
 * GUITexture colour between defaultColor and the controller's clearColor. An EXECUTE_ACTION event,
 * or ExecuteActionEventAlt, whose type equals hideActionEvent ends the sustain phase. Once done,
 * it can activate activateAfterDone and destroy this object.
 */
using UnityEngine;

public class GuiTextureEvent : WightComponent {
	public float activationDelay;
	public string hideActionEvent = string.Empty;
	public Texture tex;
	public float horizontalSize = 1.0f;	
	public Color defaultColor;
	public bool hasOwnColor;
	/// <summary>
	/// Set by a matching action and cleared each time the cycle starts from inactive.
	/// </summary>
	private bool actionHasBeenExecuted = false;
	public bool destroyAfterDone;
	public GameObject activateAfterDone;
	/// <summary>
	/// True from the first trigger stay that registers with the controller until the player exits.
	/// </summary>
	private bool setActive=false;
	private GameObject guiTexGO;
	private GUITexture guiTex;
	private GuiState guiState =  GuiState.inactive;
	private float timer;
	
	private bool bootstrapped=false;

	private GuiController guiController;
	
	protected override void UpdateConsumers(bool register) {
		base.UpdateConsumers(register);
		events.Consume<ExecuteActionEventArgs>("EXECUTE_ACTION", ExecuteActionEvent, register);
	}
	
	/// <summary>
	/// BootstrapCheck runs first so Core is assigned before base.Start when the player already has
	/// a WightCore.
	/// </summary>
	protected override void Start() {
		BootstrapCheck();
		base.Start();
		
		guiController = GameObject.Find ("_GUI").GetComponent<GuiController>();
		if (!hasOwnColor) {
			defaultColor = guiController.defaultColor;
		}
		
		// create gui element, hide it
		guiTexGO = new GameObject ("guiTexture");
		guiTexGO.transform.parent = GameObject.Find ("_GUI").transform;
		guiTexGO.transform.position = new Vector3 (0.5f, 0.1f, 0);
		guiTexGO.transform.rotation = Quaternion.identity;
		guiTexGO.transform.localScale = new Vector3 (0, 0, 0);
		guiTexGO.layer = 8;
		guiTex = guiTexGO.AddComponent<GUITexture>();
		// The inset is centred horizontally on the anchor. With horizontalSize 1.5 it spans 480
		// px, from -240 to 240, and it is 80 px tall.
		guiTex.pixelInset = new Rect(-160*horizontalSize, 0, 320*horizontalSize, 80);
		
		guiTex.texture = tex;
		// The texture starts at clearColor, since SetOrder runs only after registration.
		guiTex.color = guiController.clearColor;
	}
	
	private void BootstrapCheck() {
		if(!bootstrapped && Reference.Player && Reference.Player.GetComponent<WightCore>()) {
			bootstrapped = true;
			Core = Reference.Player.GetComponent<WightCore>();
		}
	}
	
	protected void ExecuteActionEvent(object sender, ExecuteActionEventArgs args) {
		if(args.Action.Type==hideActionEvent) {
			actionHasBeenExecuted = true;
		}
	}

	public void ExecuteActionEventAlt(string args) {
		if(args==hideActionEvent) {
			actionHasBeenExecuted = true;
		}		
	}
	
	void OnTriggerStay (Collider coll) {
		BootstrapCheck();
		if (coll.gameObject.name == "Player" || Reference.Player == coll.gameObject) {
			// Registration happens once per stay. Because setActive stays true until exit, a
			// finished prompt won't return until the player leaves and re-enters.
			if (!setActive && guiController.Add (this)) {
				setActive = true;
			}
		}
	}
	
	void OnTriggerExit (Collider coll) {
		if (coll.gameObject.name == "Player" || Reference.Player == coll.gameObject) {
			setActive = false;
		}
	}
	
	void Deactivate() {
		setActive = false;
	}
	
	/// <summary>
	/// The colour is Color.Lerp(from, to, lerp). A branch whose timer has just run out changes
	/// state without setting from or to, so that call writes Color.clear. Timing uses Time.time, so
	/// several OnGUI calls in one frame don't speed the fade up.
	/// </summary>
	public void SetOrder(int order) {
		Color to = Color.clear;
		Color from = Color.clear;
		float lerp = 0f;
		switch(guiState) {
			case GuiState.inactive:
				if (setActive) {
					if (activationDelay>0f) {
						guiState = GuiState.delay;
					} else {
						guiState = GuiState.attack;
					}					
					// The timer restarts here; each later state measures its own elapsed time from
					// its own restart.
					timer = Time.time;
					actionHasBeenExecuted = false;
				}
				lerp = 0f;
				to = guiController.clearColor;
				from = defaultColor;
				break;
			case GuiState.delay:
				// While waiting out activationDelay, lerp is 0, so the colour is held at
				// defaultColor.
				if (Time.time-timer<activationDelay) {
					to = guiController.clearColor;
					from = defaultColor;
				} else {			
					timer = Time.time;
					guiState = GuiState.attack;
				}
				break;			
			case GuiState.attack:
				if (Time.time-timer<guiController.attackTime) {
					// This is the fraction of attackTime elapsed. For example, 0.4 s into 0.8 s
					// gives 0.5, halfway from defaultColor to clearColor.
					lerp = (Time.time-timer)/guiController.attackTime;
					to = guiController.clearColor;
					from = defaultColor;
				} else {
					timer = Time.time;
					guiState = GuiState.decay;
				}
				break;
			case GuiState.decay:
				if (Time.time-timer<guiController.decayTime) {
					lerp = (Time.time-timer)/guiController.decayTime;
					
					to = guiController.clearColor;
					from = guiController.clearColor;
				} else {
					timer = Time.time;
					guiState = GuiState.sustain;
				}
				break;
			case GuiState.sustain:
				// Sustain holds while the player is inside and no action has run; otherwise it
				// waits until minSustainTime has passed since sustain began.
				if (setActive && !actionHasBeenExecuted) {
					// still the player inside the object and the player hasn't interacted
				} else {
					if (Time.time-timer<guiController.minSustainTime) {
					} else {
						timer=Time.time;
						guiState = GuiState.release;
					}
				}
				lerp = 1f;
				to = guiController.clearColor;
				from = defaultColor;
				break;
			case GuiState.release:
				if (Time.time-timer<guiController.releaseTime) {
					// The colour blends back from clearColor to defaultColor over releaseTime.
					lerp = (Time.time-timer)/guiController.releaseTime;
					to = defaultColor;
					from = guiController.clearColor;
				} else {
					timer = Time.time;
					guiState = GuiState.done;
				}
				break;
			case GuiState.done:
				// Unregistering stops further SetOrder calls. The state returns to inactive so the
				// next registration restarts from delay or attack.
				guiController.Remove(this);
				if (actionHasBeenExecuted) {
					// remove the object or activate a new object AFTER the GUI has run
					// eg. an object with an InventoryEvent
					if (activateAfterDone) {
						activateAfterDone.SetActive(true);
					}
					
					if (destroyAfterDone) {
						Destroy(this.gameObject);
						Destroy(guiTexGO);
					} else {
						guiState = GuiState.inactive;
					}
				}  else {
					guiState = GuiState.inactive;
				}
				break;
		}
		Color newColor = Color.Lerp (from, to, lerp);
		guiTex.color = newColor;
	}	
}
