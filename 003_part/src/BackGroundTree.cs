/*
 * Randomises a background tree's tilt, position and size at start, and sometimes swaps it for a
 * broken tree spawned above it.
 */
using UnityEngine;

[System.Serializable]
public class BackGroundTree : MonoBehaviour {
    public float spread = 0.5f;
    public float spreadX;
    public float spreadY;
    public GameObject brokenTree1;
    public GameObject brokenTree2;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    public virtual void Start() {
        // Summing three draws from [-spread, spread] keeps the tilt within ±3×spread but clusters
        // it near zero; with spread 0.5, the Z angle lies between -1.5 and 1.5 degrees.
        float zRot = Random.Range(-spread, spread)+Random.Range(-spread, spread)+Random.Range(-spread, spread);
        transform.localEulerAngles = new Vector3(
            transform.localEulerAngles.x,
            transform.localEulerAngles.y,
            zRot
        );
        transform.localPosition = new Vector3(
            transform.localPosition.x,
            transform.localPosition.y + Random.Range(-spreadY, spreadY),  
            transform.localPosition.z
        );
        transform.localPosition = new Vector3(
            transform.localPosition.x + Random.Range(-spreadX, spreadX),
            transform.localPosition.y, 
            transform.localPosition.z	
        );
        // Scales the tree by a random factor between 0.8 and 1.2.
        transform.localScale = transform.localScale * Random.Range (.8f, 1.2f);
        // With both broken trees set, about one tree in ten is replaced: the integer Random.Range
        // puts the copy 10 to 39 units higher, and the original is destroyed.
        if (brokenTree1 && brokenTree2 && Random.value < 0.1f) {
            GameObject treeType = brokenTree1;
            if (MathExtensions.RandomSign>0) treeType = brokenTree2;
            GameObject tree2 = Instantiate( treeType, transform.position+new Vector3(0,Random.Range(10,40),0), transform.rotation) as GameObject;
            if (MathExtensions.RandomSign>0) tree2.transform.localEulerAngles = tree2.transform.localEulerAngles + Vector3.up*180;
            Destroy(gameObject);
        }
    }

    public virtual void Main () {
    }
}
