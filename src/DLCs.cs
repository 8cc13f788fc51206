/// <summary>
/// Three DLC identifiers, DLC1 to DLC3, as enum values.
/// </summary>
public enum DLCs
{
    DLC1,
    DLC2,
    DLC3
}
