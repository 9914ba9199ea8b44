using UnityEngine;

[ExecuteInEditMode]
[SelectionBase]
public class WightRecipe : MonoBehaviour {
	public GameObject shell;
	public GameObject[] ingredients;
}
