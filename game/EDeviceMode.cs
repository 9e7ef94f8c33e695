/// <summary>
/// Two modes: EDM_HUD is valued zero and EDM_ACC is valued one.
/// </summary>
public enum EDeviceMode
{
    EDM_HUD,
    EDM_ACC,
}
