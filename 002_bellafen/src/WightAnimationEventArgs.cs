using UnityEngine;

public class WightAnimationEventArgs : System.EventArgs
{
    // Method name to invoke in wight controller
    public string name;
}

public class TimedWightAnimationEventArgs : WightAnimationEventArgs
{
    public float timeToAction;
}
