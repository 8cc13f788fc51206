/// <summary>
/// Idle comes first, so the pecker stays still until StartRoutine.
/// </summary>
public enum PeckerStatus
{
    Idle,
    Glide,
    Land,
    Eat,
    FlyAway
}
