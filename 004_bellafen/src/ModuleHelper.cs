using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A system that manages the loading and deinit of modules.
/// </summary>
public class ModuleHelper : WightHelper
{
	protected HashSet<WightModule> modules = new HashSet<WightModule>();
	protected Dictionary<string, WightModule> identifiedModules = new Dictionary<string, WightModule>();


	[Helper]
	protected ActionHelper actions;

	protected Transform modulesContainer;
	protected MasterWightConfig masterConfig;


	//-----
	// Implementation
	//-----
	
	public override void Initialize ()
	{
		base.Initialize();
		
		// Find master config
		masterConfig = this.Core.GetComponentInChildren<MasterWightConfig>();
	}

	/// <summary>
	/// Register a pre-inited module.
	/// </summary>
	public void RegisterModule (WightModule module)
	{
		// HashSet.Add returns false on duplicates, so a module registers its actions once.
		if (!modules.Add(module))
			return;

		actions.RegisterActionProvider(module);
	}

	/// <summary>
	/// Removes a module.
	/// </summary>
	public void RemoveModule (WightModule module)
	{
		modules.Remove(module);
		actions.RemoveActionProvider(module);
	}

	/// <summary>
	/// Check whether a module has been inited.
	/// </summary>
	public bool IsModuleLoaded (WightModule module)
	{
		return modules.Contains(module);
	}

	/// <summary>
	/// Check whether a module type has been inited.
	/// </summary>
	public bool IsModuleLoaded (string identifier)
	{
		if (!identifiedModules.ContainsKey(identifier))
			return false;
		// An identified module counts as loaded only while active in the hierarchy, unlike the
		// overload that checks registration.
		return identifiedModules[identifier].gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Prepare the specified module without init.
	/// </summary>
	public WightModule PrepareModule (string identifier, WightModule module)
	{
		// Create container
		if (modulesContainer == null)
		{
			modulesContainer = new GameObject("_modules").transform;
			modulesContainer.parent = Core.transform;
		}
		
		// Check whether module has previously been created
		if (!identifiedModules.ContainsKey(identifier))
		{
			// Create root object for module if none was set
			if (module.transform.parent == null)
			{
				WightModule template = module;
				module = Containers.CreateInstance(module, modulesContainer.gameObject);
				if (template.name != identifier)
					module.name = template.name + " (" + identifier + ")";
				else
					module.name = template.name;
				module.Quickstart(Core);

				// Find MasterConfig values
				if (masterConfig != null && module.settings != null)
				{
					foreach (WightModule.SettingConfig setting in module.settings)
					{
						MasterWightConfig.ConfigValue value = masterConfig.values.Find((MasterWightConfig.ConfigValue v)=> {
							// A master config value applies only when both module identifier and
							// config id match.
							return v.moduleIdentifier == identifier && v.configId == setting.configId;
						});
						if (value == null)
							continue;

						// Apply config values
						foreach (string path in setting.paths)
						{
							ReflectionHelper.ReflectedValue target = ReflectionHelper.ResolvePath(module.transform, path);
							// Paths that cannot be resolved are skipped so other settings still
							// apply.
							if (target == null)
								continue;
							
							ReflectionHelper.SetValue(target.memberInfo, target.target, value.value);
						}
					}
				}
			}
			
			// Cache module
			identifiedModules[identifier] = module;
		} else {
			// Get module
			module = identifiedModules[identifier];
		}

		// Re-parent
		module.transform.parent = modulesContainer;

		return module;
	}

	/// <summary>
	/// Load the module.
	/// The module argument is used to find a module of the specified type.
	/// If no module exists, one will be created in the specified location outside of the character.
	/// </summary>
	public WightModule LoadModule (string identifier, WightModule module)
	{
		// This checks the passed module, which may be a template, not the cached instance for the
		// identifier.
		if (modules.Contains(module))
			return null;

		module = PrepareModule(identifier, module);
		module.gameObject.SetActive(true);

		return module;
	}

	/// <summary>
	/// Unload a module given an identifier.
	/// </summary>
	public void UnloadModule (string identifier)
	{
		if (!identifiedModules.ContainsKey(identifier))
			return;

		UnloadModule(identifiedModules[identifier]);
	}
	
	/// <summary>
	/// Unload a module.
	/// </summary>
	public void UnloadModule (WightModule module)
	{
		// Returns early only when the module is unregistered and already inactive; registration is
		// not removed here.
		if (!modules.Contains(module) && !module.gameObject.activeSelf)
			return;

		module.gameObject.SetActive(false);
	}
}
