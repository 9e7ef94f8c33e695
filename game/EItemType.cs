/// <summary>
/// Ten item constants valued zero to nine; the four coin packs take six through nine.
/// </summary>
public enum EItemType
{
    EIT_AQUAGEAR,
    EIT_JETPACK,
    EIT_IMMORTAL,
    EIT_BONUSLEVEL,
    EIT_MULTIPLIER,
    EIT_ENERGY,
    EIT_COINPACK_1,
    EIT_COINPACK_2,
    EIT_COINPACK_3,
    EIT_COINPACK_4
}
