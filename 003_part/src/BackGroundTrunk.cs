using UnityEngine;

[System.Serializable]
public class BackGroundTrunk : MonoBehaviour {
    float direction;
    public Material[] materials;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    public virtual void Start() {
        // sharedMaterial swaps the asset reference without creating a per-object material copy.
        if (materials.Length>0) gameObject.renderer.sharedMaterial = materials[Random.Range(0,materials.Length)];
        direction = Random.value;
             // Mirroring on X with a random sign gives about half the trunks flipped.
             if (direction > 0.5f) direction = 1;
        else                        direction = -1;
        transform.localScale = new Vector3(
            transform.localScale.x * direction,
            transform.localScale.y,
            transform.localScale.z
        );
    }

    public virtual void Main () {
    }
}
