using UnityEngine;

public class RadioTuner : MonoBehaviour
{
    [SerializeField] GeneralManager generalManager;
    [SerializeField] AudioSource[] stations;
    [SerializeField] AudioSource noiseStation;
    [SerializeField] float startingFrequency;
    [SerializeField] GameObject frequencyBar;
    [SerializeField] Transform barStart;
    [SerializeField] Transform barEnd;
    float currentFrequency;
    float maxFrequency;
    int currentStationIndex;
    int virtualNumStations;
    [SerializeField] float maxVolume = 0.85f;
    float stationTolerance = 0.1f; //range to get a perfect station
    [SerializeField] float scrollSensitivity = 0.1f;

    void Awake()
    {
        // The dial has two slots per station. Even slots are stations and odd slots are noise. For
        // example, 3 stations give frequencies 0 to 5.
        virtualNumStations = stations.Length * 2;
        maxFrequency = virtualNumStations - 1f;
        currentFrequency = startingFrequency;
        UpdateFrequencyBar();
    }

    void UpdateFrequencyBar()
    {
        frequencyBar.transform.position = Vector3.Lerp(barStart.position, barEnd.position, currentFrequency / maxFrequency);
    }

    void Update()
    {
        // Scrolling is inverted and scaled by scrollSensitivity.
        float scrollDelta = -Input.GetAxis("Mouse ScrollWheel") * scrollSensitivity;

        if (scrollDelta != 0)
        {
            currentFrequency = Mathf.Clamp(currentFrequency + scrollDelta, 0, maxFrequency);
            // The integer part is the current slot. The fraction is how far the dial is past it.
            currentStationIndex = (int)currentFrequency;
            float station = currentFrequency - currentStationIndex;
            float previousStation;
            float noiseVolume;
            // Within the tolerance of a slot, that slot plays at its peak volume and the next slot is
            // silent.
            if (station <= stationTolerance)
            {
                previousStation = (currentStationIndex == 1? 0.45f : maxVolume);
                noiseVolume = 0;
            }
            else
            {
                // Past the tolerance, the current slot crossfades into the next one. For example,
                // 0.55 with tolerance 0.1 gives diff 0.5, so each side gets 0.425 at volume 0.85.
                float diff = (station - stationTolerance) / (1 - stationTolerance);
                // The noise slot after station 0 peaks at 0.45 instead of maxVolume.
                previousStation = (currentStationIndex == 1? 0.45f : maxVolume) * (1 - diff);
                noiseVolume = maxVolume * diff;
            }

            // Stations the dial has left fall silent; the slots it is between are set below.
            foreach (AudioSource s in stations)
                s.volume = 0;

            if (currentStationIndex % 2 == 0) // Set one station 
            {
                stations[currentStationIndex / 2].volume = previousStation;
                noiseStation.volume = noiseVolume;
            }
            else
            {
                noiseStation.volume = previousStation;
                // The modulo wraps the last noise slot back to station 0. For example, slot 5 with
                // 3 stations gives 3 % 3 = 0.
                stations[((currentStationIndex + 1) / 2) % stations.Length].volume = noiseVolume;  // se puede calcular el indice de la estación con los dos siguientes
            }

            UpdateFrequencyBar();
        }
    }
}
