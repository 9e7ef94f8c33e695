/// <summary>
/// Two constants, EAT_FORWARD as zero and EAT_BACKWARD as one, as in ChangeDirection.
/// </summary>
public enum EAnimsType
{
    EAT_FORWARD,
    EAT_BACKWARD,

}
