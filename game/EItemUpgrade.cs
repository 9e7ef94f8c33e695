/// <summary>
/// Tiers start at one, so a default-valued EItemUpgrade (zero) names no member.
/// </summary>
public enum EItemUpgrade
{
    EIU_TIER1    = 1,
    EIU_TIER2    = 2,
    EIU_TIER3    = 3
}
