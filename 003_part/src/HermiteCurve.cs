/*
 * Draws a cubic Hermite spline through the world positions of controlPoints with a LineRenderer,
 * also in edit mode. Start adds a renderer with an additive particle material if none exists.
 * Update rebuilds numberOfPoints vertices per segment every frame. Inner tangents are half the
 * difference of the neighbouring points, and end tangents are the segment chord.
 */
using UnityEngine;

[ExecuteInEditMode]
[System.Serializable]
public class HermiteCurve : MonoBehaviour {
	
	public GameObject[] controlPoints = new GameObject[3]; // horizontal aligned markers
	public Color color = Color.white;
	public float width = 0.2f;
	public int numberOfPoints = 20;

	public void Start () {
		LineRenderer renderer = (LineRenderer)GetComponent(typeof(LineRenderer));
		if( null == renderer ) {
			renderer = (LineRenderer)gameObject.AddComponent(typeof(LineRenderer));
			renderer.material = new Material(Shader.Find("Particles/Additive"));
		}
		renderer = (LineRenderer)GetComponent(typeof(LineRenderer));
		renderer.useWorldSpace = true;
	}
	
	public void Update () {
		LineRenderer renderer = (LineRenderer)GetComponent(typeof(LineRenderer));
		// One segment needs at least two points.
		if( null == renderer || controlPoints == null || controlPoints.Length < 2 )
		{
			return;
		}
		renderer.SetColors(color, color);
		renderer.SetWidth(width, width);
		// With one point, the last segment's step would divide by zero.
		if( numberOfPoints < 2 )
		{
			numberOfPoints = 2;
		}
		// Three control points and 20 points per segment give 40 vertices.
		renderer.SetVertexCount(numberOfPoints * (controlPoints.Length-1));
		
		Vector3 p; Vector3 r; Vector3 t; Vector3 f;
		
		for( int i = 0; i < controlPoints.Length-1; i++ )
		{
			// evaluate
			if( controlPoints[i] == null || controlPoints[i+1] == null || ( i > 0 && controlPoints[i-1]==null ) || ( i < controlPoints.Length-2 && controlPoints[i+2]==null )  )
			{
				// Any null point among the up to four used here stops drawing for this frame.
				return;	
			}
			
			p = controlPoints[i].transform.position; r = controlPoints[i+1].transform.position;
			if( i > 0 )
				t = 0.5f * (controlPoints[i+1].transform.position-controlPoints[i-1].transform.position);
			else
				t = controlPoints[i+1].transform.position-controlPoints[i].transform.position;
			
			if( i < controlPoints.Length-2 )
				f = 0.5f * (controlPoints[i+2].transform.position-controlPoints[i].transform.position);
			else
				f = controlPoints[i+1].transform.position-controlPoints[i].transform.position;	

			Vector3 lerpPosition;			
			
			// Inner segments stop short of t2=1, leaving that point to the next segment's t2=0.
			// The last segment steps by 1/(n-1), so its final vertex lands on the last control
			// point.
			float segmentPolyOrder = 1.0f / numberOfPoints;
			
			// in case of last segment 
			if( i == controlPoints.Length - 2 ) 
				segmentPolyOrder = 1.0f / (numberOfPoints-1.0f);
			
			
			float t2;
			
			for( int j = 0; j < numberOfPoints; j++ ) {
				// lerp
				t2 = j * segmentPolyOrder; 
				
				// At t2=0.5 the weights are 0.5p + 0.125t + 0.5r - 0.125f.
				lerpPosition =  (2.0f*t2*t2*t2 - 3.0f*t2*t2 + 1.0f)*p 
				+(t2*t2*t2 - 2.0f*t2*t2 + t2)*t
				+(-2.0f*t2*t2*t2 + 3.0f*t2*t2)*r
				+(t2*t2*t2 - t2*t2)*f;
				
				// Segment i fills vertices i*n through i*n+n-1.
				renderer.SetPosition(j+i*numberOfPoints, lerpPosition);
			}
		}
	}
}
