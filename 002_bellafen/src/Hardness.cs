/// <summary>
/// Surface hardness of an object or ground, ordered by firmness: StrangeObject compares them with
/// &gt;= and HardnessDecision with &lt; and &gt;.
/// </summary>
public enum Hardness
{
    None,
    MudGround,
    Grass,
    GrassGround,
    Wood,
    Creature,
    WoodGround,
    TimberGround,
    Rock,
    RockGround,
    Unknown,
}
