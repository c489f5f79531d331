/// <summary>
/// States of an animal in the animals game, in the order of the statValue each trigger sets.
/// </summary>
public enum Stat
{
    Idle,
    Idle2,
    Talk,
    Sleep,
    Run,
    Jump,
    Walk,
    Somersault,
    Success,
    Failure
}
