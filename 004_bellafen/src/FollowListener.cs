using UnityEngine;

/// <summary>
/// Add this as a component to an AudioListener to make that audio listener always follow the player.
/// 
/// Note:
///  - This isn't a necessary top-level script, and should appear to work correctly with children.
/// </summary>
public class FollowListener : MonoBehaviour
{
    public Vector3 offset = new Vector3(0, 0, 1);
    public float damping = 0.9f;
    [System.NonSerialized] public bool follow = true;

    // Singleton storage.
    public static FollowListener SharedInstance { get; private set; }


    protected void Awake()
    {
        // Singleton pattern.
        if (SharedInstance != null) {
            // A duplicate destroys its GameObject but still runs CheckFixedPosition in this same
            // Awake.
            Destroy(gameObject);
        } else {
            SharedInstance = this;

            // Move to persistent container.
            transform.parent = Containers.Persistent.transform;
        }

        CheckFixedPosition();
    }

    protected void OnLevelWasLoaded()
    {
        CheckFixedPosition();
    }

    // Search for position to move to.
    protected void CheckFixedPosition()
    {
        // A "ListenerPosition" object in the level fixes the listener in place and turns following
        // off.
        GameObject posObj = GameObject.Find("ListenerPosition");
        if (posObj != null) {
            follow = false;
            transform.position = posObj.transform.position;
            transform.rotation = posObj.transform.rotation;
        } else {
            follow = true;
            // Adjust to player position.
            // We can't assume it will exist, depending on the execution order.
            if (Reference.Player != null) {
                transform.position = Reference.Player.transform.position + offset;
            } else {
                transform.position = Vector3.zero;
            }
            transform.rotation = Quaternion.identity;
        }
    }

    protected void Update()
    {
        if (!follow || Reference.Player == null) {
            return;
        }

        Vector3 diff = (Reference.Player.transform.position - transform.position) + offset;
        // Each frame moves damping of the remaining gap regardless of frame time; with 0.9, a
        // 10-unit gap becomes 1 unit.
        Vector3 dist = diff * damping;
        // damping above 1 overshoots, and values near 2 or higher never settle.
        transform.position += dist;
    }
}
