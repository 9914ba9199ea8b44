using UnityEngine;

/// <summary>
/// Watches key presses for the fixed sequence in Code and calls CodeExecuted when it is completed.
/// </summary>
public class KonamiCode : MonoBehaviour 
{
    // Add more buttons, if required.
    public static KeyCode[] Code = new KeyCode[] 
                    { KeyCode.UpArrow, 
			KeyCode.UpArrow,
			KeyCode.DownArrow,
			KeyCode.DownArrow,
			KeyCode.LeftArrow,
			KeyCode.RightArrow,
			KeyCode.LeftArrow,
			KeyCode.RightArrow,
			KeyCode.B,
			KeyCode.A };

    protected int position = 0;

	protected void Update()
	{
        // Checked only on frames with a new key press, so a held key does not count again.
        if (Input.anyKeyDown) 
        {
            //if key matches code
            if (Input.GetKeyDown(Code[position])) 
            {                
                //move to next position
                position++;
                              
                // when full code is completed
                if (position == Code.Length) 
                {
                    //signal event
                    CodeExecuted();
                    //reset position
                    position = 0;
                }
            } 
            else
            {
                //wrong key
                position = 0;
            }
        }
    }

    protected void CodeExecuted()
    {
    }   
}
