//This Script makes the troll boss invincible until the player doesn't see him
using System;
using UnityEngine;
    
    
//This Script makes the troll boss invincible until the player doesn't see him
[System.Serializable]
public class DieOnScreen : MonoBehaviour
{
	
	bool ready = true;					//Script only needs to run once
	/// <summary>
	/// Compared against a squared distance, so 400 means 20 units.
	/// </summary>
	float wakeUpDistance = 400;			//The squared distance til the troll boss is no longer invincible
	
	public IWight wight;
	public bool onScreen = false;

	public bool wl = false;
	public int realHitpoints = 4;

	public DieOnScreen()
	{



	}
	
	public virtual void Start()
	{

		wight = Wight.Get(transform);
		
		realHitpoints = wight.Hitpoints;
	}

	public virtual void Update()
	{
		

		// While the player is far away, any damage is saved in realHitpoints and the hitpoints are
		// put back to 4.
		if (wight.Hitpoints < 4 && onScreen == false)					//If the troll boss is hiding on to the hitpoints of a night he can not be damaged
		{
			realHitpoints = wight.Hitpoints;
			wight.Hitpoints = 4;
		}
		
		// Once the player is close, the saved value is restored so the stored damage counts.
		if (onScreen == true && wight.Hitpoints > realHitpoints)		//This resets the hitpoints to what they were assigned if the boss is on screen
			wight.Hitpoints = realHitpoints;

		// At exactly 20 units both checks match and the second wins, leaving onScreen false.
		if (Reference.Player)
			if ((transform.position - Reference.Player.transform.position).sqrMagnitude <= wakeUpDistance)
				onScreen = true;
				
		if (Reference.Player)
			if ((transform.position - Reference.Player.transform.position).sqrMagnitude >= wakeUpDistance)
				onScreen = false;
				
		print (wight.Hitpoints);
	}


}
