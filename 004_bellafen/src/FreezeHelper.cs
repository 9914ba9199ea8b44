using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A system that manages freezing of characters' movement.
/// </summary>
public class FreezeHelper : WightHelper
{
	[Helper]
	protected SpatialHelper spatial;
	
	protected List<FreezeFrame> constraints = new List<FreezeFrame>();
	/// <summary>
	/// Frames are combined in list order, so a later Thaw masks bits set by earlier Freezes and
	/// vice versa.
	/// </summary>
	protected struct FreezeFrame
	{
		public string name;
		public RigidbodyConstraints constraints;
		public bool andConstraint;
	}
	protected HashSet<string> stateConstraints = new HashSet<string>();


	//-----
	// Implementation
	//-----

	/// <summary>
	/// Create RigidbodyConstraints from the axes.
	/// </summary>
	public static RigidbodyConstraints CreateFrom (bool px, bool py, bool pz, bool rx, bool ry, bool rz)
	{
		RigidbodyConstraints result = RigidbodyConstraints.None;
		
		if (px)
			result |= RigidbodyConstraints.FreezePositionX;
		if (py)
			result |= RigidbodyConstraints.FreezePositionY;
		if (pz)
			result |= RigidbodyConstraints.FreezePositionZ;
		
		if (rx)
			result |= RigidbodyConstraints.FreezeRotationX;
		if (ry)
			result |= RigidbodyConstraints.FreezeRotationY;
		if (rz)
			result |= RigidbodyConstraints.FreezeRotationZ;

		return result;
	}
	
	public override void Initialize ()
	{
		base.Initialize();

		// The rigidbody's constraints at init form the first frame, so every later combination
		// starts from them.
		constraints.Add(new FreezeFrame() {
			name=    "base",
			constraints= Core.rigidbody.constraints
		});
		events.Consume<StateChangedEventArgs>("STATE_CHANGED", OnStateChange, true);
	}
	
	protected void OnStateChange (object sender, StateChangedEventArgs args)
	{
		bool relock = false;

		// Reset all modifiers
		for (int i=constraints.Count-1; i>=0; i--)
		{
			// Only frames pushed with currentStateOnly are cleared when the state changes.
			if (stateConstraints.Contains(constraints[i].name))
			{
				constraints.RemoveAt(i);
				relock = true;
			}
		}
		stateConstraints.Clear();

		// Update spatial lock
		if (relock)
			ApplyConstraints();
	}


	/// <summary>
	/// Return whether a constraint exists.
	/// </summary>
	public bool HasConstraint (string name)
	{
		// Find returns a default frame with a null name on a miss, so this compares the found
		// name; a null name would match the default.
		return constraints.Find((FreezeFrame frame)=> { return frame.name == name; }).name == name;
	}
	
	/// <summary>
	/// Introduce a new constraint. Will override previous constraint, if already present.
	/// </summary>
	public void Freeze (string name, RigidbodyConstraints ctr, bool currentStateOnly=false)
	{
		// Frames are appended, not replaced; a repeated name adds another frame and Reset removes
		// all of them.
		constraints.Add(new FreezeFrame() {
			name=            name,
			constraints=     ctr,
			andConstraint=   false
		});

		if (currentStateOnly)
			stateConstraints.Add(name);

		ApplyConstraints();
	}

	/// <summary>
	/// Only allow the specified constraints to be fulfilled.
	/// </summary>
	public void Thaw (string name, RigidbodyConstraints ctr, bool currentStateOnly=false)
	{
		constraints.Add(new FreezeFrame() {
			name=            name,
			constraints=     ctr ^ RigidbodyConstraints.FreezeAll,
			andConstraint=   true
		});

		if (currentStateOnly)
			stateConstraints.Add(name);

		ApplyConstraints();
	}

	/// <summary>
	/// Remove constraints for the specified name.
	/// </summary>
	public void Reset (string name)
	{
		constraints.RemoveAll((FreezeFrame f)=> { return f.name == name; });
		stateConstraints.Remove(name);
		ApplyConstraints();
	}
	
	/// <summary>
	/// Apply all constraints to the character's rigidbody.
	/// </summary>
	protected void ApplyConstraints ()
	{
		RigidbodyConstraints cstr = RigidbodyConstraints.None;

		foreach (FreezeFrame constraint in constraints)
		{
			if (constraint.andConstraint)
				cstr &= constraint.constraints;
			else
				cstr |= constraint.constraints;
		}

		Core.rigidbody.constraints = cstr;
		
		// Only the current yaw is kept as the frozen rotation; pitch and roll are zeroed.
		float y = Core.transform.eulerAngles.y;
		spatial.SetFrozenRotation(Core.gameObject, new Vector3(0, y, 0));
	}
}
