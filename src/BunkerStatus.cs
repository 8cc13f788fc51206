/// <summary>
/// The bunker's four states: invisible, entering, inside and exiting.
/// </summary>
public enum BunkerStatus
{
    Invisible,
    Entering,
    Inside,
    Exiting
}
