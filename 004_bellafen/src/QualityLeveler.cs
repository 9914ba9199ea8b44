using UnityEngine;

/// <summary>
/// Keeps costly parts to the chosen quality: the behaviours listed are enabled only while the
/// quality setting is at least minimumLevel.
/// </summary>
public class QualityLeveler : MonoBehaviour {

	public QualityLevel minimumLevel = QualityLevel.Fantastic;
	public Behaviour[] behaviours;

	/// <summary>
	/// Apply the current quality setting to all levelers in the scene.
	/// </summary>
	public static void UpdateQualityLevel () {
		foreach (QualityLeveler leveler in FindObjectsOfType (typeof(QualityLeveler))) {
			leveler.Apply ();
		}
	}

	void Start () {
		Apply ();
	}

	protected void Apply () {
		var enable = QualitySettings.GetQualityLevel () >= (int)minimumLevel;
		foreach (var behaviour in behaviours) {
			if (behaviour != null) behaviour.enabled = enable;
		}
	}
}
