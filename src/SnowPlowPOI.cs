/// <summary>
/// Indexes Snowplow's POIs array.
/// </summary>
public enum SnowPlowPOI
{
    ComebackPoint,
    Zone1Point
}
