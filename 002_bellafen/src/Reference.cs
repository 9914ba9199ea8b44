/*
 * Scene singleton that resolves the player and camera-target GameObjects by name when they are
 * needed, and raises static change events when either is set. The getters return null when no
 * Reference is in the scene. A missing target triggers GameObject.Find at most once per frame, and
 * the search is skipped while the component is disabled or inactive, or while the scene is loading
 * or the app is quitting.
 */
using System;
using UnityEngine;

public class Reference : MonoBehaviour
{
    public static event Action PlayerChanged;
    public static event Action CameraTargetChanged;

    public static GameObject Player { 
        get { 
            if (Instance == null) {
                return null;
            }
            if(Instance.player == null){
                // FindPlayer assigns through the Player setter, so a successful search also raises
                // PlayerChanged.
                Instance.FindPlayer();
            }
            return Instance.player; 
        }
        set {
            GameObject was = Instance.player;
            Instance.player = value;
            // Raised only when the stored object actually changes. Setting the same object again
            // sends no event.
            if (was != value && PlayerChanged != null) {
                PlayerChanged();
            }
        }
    }

    public static GameObject CameraTarget { 
        get { 
            if (Instance == null) {
                return null;
            }
            if(Instance.cameraTarget == null){
                Instance.FindCameraTarget();
            }
            return Instance.cameraTarget; 
        }
        set {
            GameObject was = Instance.cameraTarget;
            Instance.cameraTarget = value;
            if (was != value && CameraTargetChanged != null) {
                CameraTargetChanged();
            }
        }
    }

    public string playerName = "Player";
    /// <summary>
    /// Both names default to "Player", so by default the camera target resolves to the same object
    /// as the player.
    /// </summary>
    public string cameraTargetName = "Player";
    
    public GameObject player;
    public GameObject cameraTarget;

    protected bool started;
    protected bool quitting;
    
    /// <summary>
    /// Starting at -1 lets the first search run even on frame 0.
    /// </summary>
    protected int lastPlayerSearchFrame = -1;
    protected int lastCameraTargetSearchFrame = -1;
    
    private static Reference _instance = null;
    
    protected static Reference Instance {
        get {
            if (_instance == null)
            {
                // The search runs only while no instance is cached, so with no Reference in the
                // scene every access searches again.
                Reference comp = FindObjectOfType(typeof(Reference)) as Reference;
                if (comp != null)
                {
                    _instance = comp;
                }
            }

            return _instance;
        }
    }
    
    protected void Start() {
        started = true;
    }

    protected bool IsDestroyingScene() {
        // Before Start runs this stays false, so level loading or quitting cannot block searches
        // made earlier than that.
        return started && (Application.isLoadingLevel || quitting);
    }
    
    protected void OnApplicationQuit() {
        quitting = true;
    }

    protected void FindPlayer(){
        // this == null catches a destroyed instance through Unity's overloaded equality.
        if(this == null || !enabled || !gameObject.activeInHierarchy || IsDestroyingScene()) {
            return;
        }
        // Limits searches to one per frame, so repeated getter calls for an object that does not
        // exist do not repeat GameObject.Find.
        if (lastPlayerSearchFrame == Time.frameCount) {
            return;
        }
        lastPlayerSearchFrame = Time.frameCount;
        
        if (!string.IsNullOrEmpty(playerName) && player == null){
            Player = GameObject.Find(playerName);
        }
    }

    protected void FindCameraTarget(){
        if(this == null || !enabled || !gameObject.activeInHierarchy || IsDestroyingScene()) {
            return;
        }
        if (lastCameraTargetSearchFrame == Time.frameCount) {
            return;
        }
        lastCameraTargetSearchFrame = Time.frameCount;
        
        if (!string.IsNullOrEmpty(cameraTargetName) && cameraTarget == null){
            CameraTarget = GameObject.Find(cameraTargetName);
        }
    }
}
