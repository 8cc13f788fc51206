/// <summary>
/// NinjaDuck steps through these with ++, so the order is the cycle.
/// </summary>
public enum NinjaStatus
{
    Floating,
    Hidden,
    OnSpot,
    WatingToFloat
}
