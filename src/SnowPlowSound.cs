/// <summary>
/// Indexes Snowplow's sounds array.
/// </summary>
public enum SnowPlowSound
{
    Idle,
    Start,
    Stop,
    Movement
}
