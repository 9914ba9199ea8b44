/*
 * Saves a screenshot each time Y is pressed, numbered from 1 per run, as Screenshot_1.png,
 * Screenshot_2.png, and so on.
 */
using UnityEngine;

public class MasterController : MonoBehaviour {
 uint screenshotNumber = 1;

void Update () {

if(Input.GetKeyDown ("y")){
string  screenshotDate = "Screenshot_" + screenshotNumber + ".png";
Application.CaptureScreenshot(screenshotDate);
screenshotNumber++;
}

}
}
