/// <summary>
/// Members are numbered 0 to 5 in this order, so inserting one shifts every later value.
/// </summary>
public enum ScoreParams
{
    DEFENDING,
    PHYSICALITY,
    PASSING,
    PACE,
    DRIBLING,
    SHOOTING
}
