/// <summary>
/// Two bar constants valued zero and one, separate from ESoundType's EST_ members.
/// </summary>
public enum ESoundBarType
{
    EST_BGS,
    EST_SFX,
}
