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

        // The head's resting strength is read once here, so HeadBouy must be assigned before
        // Start.
        headStrength = dm.HeadBouy.buoyancyStrength;
        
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
            dm.HeadBouy.gameObject.SetActive(true);
            dm.HeadBouy.buoyancyStrength = 3f;            
        }
        else
        {            
            dm.HeadBouy.buoyancyStrength = headStrength;
        }
    }
}
