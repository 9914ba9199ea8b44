/*
 * A menu entry for rebinding inputs. Its argument is a comma-separated list of outputs, each
 * written as "name" or "category_name" and resolved through Switch.Board. The suffix shows each
 * output's bound inputs, joined by " & ". Execute remaps the outputs one after another, shows
 * "..." in the slot being remapped, and removes its event handlers after the last output.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using bellafen.Input;

public class InputActionDef : MenuActionDef {

	/// <summary>
	/// A shared scratch list that is cleared on every FormatInputs call.
	/// </summary>
	static List<string> tempList = new List<string>();

	public override bool Translate { get { return false; } }

	public IEnumerable<IOutput> GetOutput(FantasticMenu.MenuEntry entry)
	{
		var outputs = entry.argument.Split(',');
		foreach(var output in outputs) {
			// For example, "Gamepad_Jump" gives category Gamepad and name Jump; a part with three
			// or more pieces leaves name null and is skipped.
			var parts = output.Split('_');
			string name = null, category = null;
			if(parts.Length == 1) {
				category = null;
				name = parts[0];
			} else if(parts.Length == 2) {
				category = parts[0];
				name = parts[1];
			}

			if(name == null) {
				continue;
			}

			if(category == null) {
				// FirstOrDefault yields null when no output matches the name.
				yield return Switch.Board.GetOutputs(name).FirstOrDefault();
			} else {
				yield return Switch.Board.GetOutputs(name, category).FirstOrDefault();
			}
		}
	}

	public override void MenuOpened(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		var outputs = GetOutput(entry);
		if(!outputs.Any()) {
			entry.suffix = "???";
		} else {
			entry.suffix = FormatInputs(outputs);
		}
	}

	public override void Execute(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		// Don't remap if a remapping is already in progress
		if(Switch.Board.IsRemapping) {
			return;
		}

		var outputs = GetOutput(entry).ToList();
		if(outputs.Count == 0) {
			return;
		}
		var validator = UnityInput.AllowKeyboard();
		// The validator is chosen from the first output's category and is used for every output in
		// the list.
		if(outputs.First().Category == "Gamepad") {
			validator = UnityInput.AllowJoystick();
		}

		System.Action remapNext = null;
		var remappingBegin = new Remapping.StatusFunction((oput, index) => {
			entry.suffix = FormatInputs(outputs, (o, i) => {
				if(oput == o && index == i) {
					return "...";
				} else {
					return FormatInput(o.GetInput(i));
				}
			});
		});
		var remappingComplete = new Remapping.CompleteFunction((oput, success) => {
			entry.suffix = FormatInputs(outputs);
			// Each completion starts the next remap, so the outputs are rebound strictly in order.
			remapNext();
		});
		Switch.Board.OnInputRemappingBegin += remappingBegin;
		Switch.Board.OnRemappingComplete += remappingComplete;

		int currentOuput = 0;
		// The handlers are removed only after the last output completes.
		remapNext = () => {
			if(currentOuput >= outputs.Count) {
				Switch.Board.OnInputRemappingBegin -= remappingBegin;
				Switch.Board.OnRemappingComplete -= remappingComplete;
			} else {
				Switch.Board.RemapOutput(outputs[currentOuput++], validator);
			}
		};
		remapNext();
	}

	protected string FormatInputs(IEnumerable<IOutput> outputs, System.Func<IOutput, int, string> transformer = null)
	{
		tempList.Clear();
		foreach(var output in outputs) {
			for(int i = 0; i < output.InputCount; i++) {
				if(transformer != null) {
					tempList.Add(transformer(output, i));
				} else {
					tempList.Add(FormatInput(output.GetInput(i)));
				}
			}
		}
		return tempList.Join(" & ");
	}

	protected string FormatInput(SwitchInput input)
	{
		var result = input.name.Translate();
		if(input.isLinear && input.linearSign != 0) {
			if(input.linearSign < 0) {
				result += "-";
			} else {
				result += "+";
			}
		}
		return result;
	}

}
