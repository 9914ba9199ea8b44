/*
 * Pins this transform to the local position it had at start. Start records the position, then
 * LateUpdate writes it back on all three axes after animation has run each frame.
 */
using UnityEngine;

public class PlayerTitleAniCorrection : MonoBehaviour {
 public float limbCorrectionx;
 public float limbCorrectiony;
 public float limbCorrectionz;
void Start () {
 limbCorrectionx = transform.localPosition.x;
 limbCorrectiony = transform.localPosition.y;
 limbCorrectionz = transform.localPosition.z;
}

void LateUpdate () {
 transform.localPosition = new Vector3(limbCorrectionx, transform.localPosition.y, transform.localPosition.z);
 transform.localPosition = new Vector3(transform.localPosition.x, limbCorrectiony, transform.localPosition.z);
 transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, limbCorrectionz);
}
}
