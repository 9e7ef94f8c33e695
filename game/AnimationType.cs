/// <summary>
/// Twelve named constants, implicitly valued zero through eleven in declaration order.
/// </summary>
public enum AnimationType
{
    Run,
    Left,
    Right,
    Jump,
    Roll,
    FrontCollision,
    LeftCollision,
    HalfCollision,
    Fly,
    DiveOnce,
    JetPack,
    Salto
}
