
/// <summary>
/// Named hurt categories, to compare with Hurt.Category(type).
/// </summary>
public class HurtCategory
{
	public const HurtType Energy = HurtType.Energy;
	public const HurtType MapReset = HurtType.MapReset;
	public const HurtType Fire = HurtType.Burn;
}
