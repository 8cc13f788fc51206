using UnityEngine;

/// <summary>
/// A duck that alternatingly shows and hides fins.
/// </summary>
public class SharkDuck : TimedItem
{  
    private float headStrength;
    private DuckManager dm;
    private bool isUnderwater;
	
    private void Start()
    {
        dm = GetComponent<DuckManager>();

        // The head's resting strength is read once here, so HeadBuoy must be assigned before
        // Start.
        headStrength = dm.HeadBuoy.buoyancyStrength;
        
        ResetTimer();
    }

    protected override void OnTimerEnd()
    {
        // Each timer end flips between surfaced and submerged.
        isUnderwater = !isUnderwater;                              
        dm.SetBuoyanciesStatus(!isUnderwater);

        if (isUnderwater)
        {
            // Underwater the body buoyancies are off, and the head stays active at strength 3.
            dm.HeadBuoy.gameObject.SetActive(true);
            dm.HeadBuoy.buoyancyStrength = 3f;            
        }
        else
        {            
            dm.HeadBuoy.buoyancyStrength = headStrength;
        }
    }
}
