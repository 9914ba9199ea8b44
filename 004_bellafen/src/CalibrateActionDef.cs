/*
 * A menu action whose Execute does nothing and whose input-wait coroutine ends on its first step.
 */
using UnityEngine;
using System.Collections;
using bellafen.Input;

public class CalibrateActionDef : MenuActionDef {

	public override void Execute(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
	}

	protected IEnumerator WaitForInputCoroutine(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		yield break;
	}

}
