/*
 * Forwards a named action to the WightCore component of executeOnObject when a qualifying object
 * enters the trigger.
 */
using System;
using UnityEngine;

[Serializable]
public class WightExecuteAction : MonoBehaviour
{
    public string enteringObject;
    public string executeAction;
    public GameObject executeOnObject;

    public WightExecuteAction() => enteringObject = "Player";

    public virtual void OnTriggerEnter(Collider other)
    {
        // The entrant needs a StrangeObject component and must satisfy Relations.Is for
        // enteringObject, which is Player by default.
        if ((other.gameObject.GetComponent<StrangeObject>()) && (Relations.Is(other.gameObject, enteringObject)))
        {
            var component = executeOnObject.GetComponent("WightCore");
            if (component)
            {
                Debug.Log("WightExecAction.OnTriggerEnter: exec action " + executeAction);
                // SendMessage calls ExecuteAction with the executeAction string; without a
                // WightCore component nothing is sent.
                component.SendMessage("ExecuteAction", executeAction);
            }
        }
    }

    public virtual void Main()
    {
    }
}
