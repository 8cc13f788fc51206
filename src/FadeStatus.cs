/// <summary>
/// State of a fade: inactive, fading down or fading up.
/// </summary>
public enum FadeStatus
{
    Inactive,
    FadeDown,
    FadeUp
}
