/// <summary>
/// Two kinds of target sprite: duck or flamingo.
/// </summary>
public enum TargetSpriteType
{
    Duck,
    Flamingo
}
