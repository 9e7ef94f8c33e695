/// <summary>
/// Two constants, EAT_FORWARD as zero and EAT_BACKWARD as one, as in EAnimsType.
/// </summary>
public enum ChangeDirection
{
	EAT_FORWARD,
	EAT_BACKWARD,

}
