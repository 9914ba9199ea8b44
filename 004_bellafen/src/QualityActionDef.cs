using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Choosing an option alone does not apply the quality; it is applied when the entry is deselected
/// or the menu closes.
/// </summary>
public class QualityActionDef : MenuActionDef
{
	public override void MenuOpened(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		// Fill the options with available qualities
		entry.options = QualitySettings.names.Select(name => name.ToLower()).ToArray();
				
		// Select current quality
		entry.selectedOption = QualitySettings.GetQualityLevel();
	}
	
	public override void MenuEntryDeselect(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		ApplyChanges(menu, entry);
	}
			
	public override void MenuClosed(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		ApplyChanges(menu, entry);
	}
	
	protected void ApplyChanges(FantasticMenu menu, FantasticMenu.MenuEntry entry)
	{
		// get the actual index of the selection, because it may be sorted differently
		var option = entry.options[entry.selectedOption];
        var index = Array.FindIndex(QualitySettings.names, obj => obj.Equals(option, StringComparison.OrdinalIgnoreCase));
		
		if (index < 0)
			return;
			
		// Skipped when the level is unchanged, avoiding a costly quality switch and a leveler
		// update.
		if (QualitySettings.GetQualityLevel() != index)
		{
			QualitySettings.SetQualityLevel(index, true);
            QualityLeveler.UpdateQualityLevel();
		}
	}
}
