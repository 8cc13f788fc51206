using UnityEngine;

/// <summary>
/// The weather now, as an index where 0 is clear. EnvEventsManager only lets stars fall at night
/// while it is 2 or below.
/// </summary>
public class MeteoManager : MonoBehaviour
{
    public int currentWeather;
}
