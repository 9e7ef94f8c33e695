/// <summary>
/// Three constants valued zero to two in declaration order.
/// </summary>
public enum ESoundType
{
    EST_NEXT,
    EST_BACK,
    EST_BLOCK,
}
