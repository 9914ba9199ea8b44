/// <summary>
/// Registers with the core through RegisterConfig during registration, once until unregistered, and
/// removes itself on every unregister while Core is set.
/// </summary>
public class WightConfig : WightComponent, IWightConfig {
	protected bool registeredWithCore;

	protected override void Register() {
		base.Register();

		if(CoreIsValid && !registeredWithCore) {
			this.registeredWithCore = true;
			Core.RegisterConfig(this);
		}
	}

	protected override void Unregister() {
		base.Unregister();

		if(Core != null) {
			this.registeredWithCore = false;
			Core.RemoveConfig(this);
		}
	}
}
