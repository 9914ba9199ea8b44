using UnityEngine;

/// <summary>
/// A liana bridge consists of a vertical liana and several connect horizontal lianas.
/// Each horizontal liana must have an anchor attatched, so it will always be orthogonal to the main liana.
/// </summary>

public class LianaBridge : DistanceActivatedMonoBehaviour {

	public SpriteRenderer[] visuals;
	protected bool[] mirrored;

    /// <summary>
    /// A negative awake value means no awake drag has been saved yet.
    /// </summary>
    protected float sleepDrag = 1;
    protected float awakeDrag = -1;

    protected float sleepAngularDrag = 1;
    protected float awakeAngularDrag = -1;

    protected override void OnSleep() {
        foreach (var r in GetComponentsInChildren<Rigidbody>()) {
            // The awake drag is taken from the first child rigidbody and then reused for all of
            // them on wake.
            if (awakeDrag < 0) awakeDrag = r.drag;
            if (awakeAngularDrag < 0) awakeAngularDrag = r.angularDrag;
            r.drag = sleepDrag;
            r.angularDrag = sleepAngularDrag;
        }
    }

    protected override void OnWakeUp() {

        // Skipped when no sleep has saved values, so a wake before any sleep leaves drag
        // unchanged.
        if (awakeDrag < 0) return;

        foreach (var r in GetComponentsInChildren<Rigidbody>()) {
            r.drag = awakeDrag;
            r.angularDrag = awakeAngularDrag;
        }

        awakeDrag = -1;
        awakeAngularDrag = -1;

    }

	protected override void Start() {

		// we just assume the mirrored rotations are all beyond 90°,
		// which means as default everything non-mirrored is below 90°
		mirrored = new bool[visuals.Length];
		// Angles in localEulerAngles run 0 to 360, so for example 270 also counts as mirrored.
		for (int i = 0; i < visuals.Length; i++)
			mirrored[i] = Mathf.Abs(visuals[i].transform.localEulerAngles.z) > 90;

		base.Start();

	}

	protected void LateUpdate() {

        if (!IsAwake) return;

        if (visuals == null || visuals.Length == 0) return;

		// we go backwards from the one connected to the rigid body
		for (int i = visuals.Length - 1; i > 0; i--) {

			var trans = visuals[i].transform;

			// rotate towards next one
			Vector3 delta = trans.parent.position - visuals[i - 1].transform.parent.position;
			// Atan of y over x only covers -90 to 90, so mirrored segments get 180 added to face
			// the other way. When delta.x is zero the result is ±90.
			float angle = (Mathf.Atan(delta.y / delta.x) * Mathf.Rad2Deg) + (mirrored[i] ? 180 : 0);
			trans.eulerAngles = Vector3.forward * angle;

			// align on parent due to rotation
			var p1 = trans.TransformPoint(new Vector3(2.6f * (mirrored[i]?-1:1), 0, 0));
			var p2 = trans.parent.TransformPoint(Vector3.zero);
			// Shifts the segment so that its end 2.6 units along local x lands on the parent's
			// origin.
			trans.position += (p2 - p1);

		}

	}

}
