using UnityEngine;

/// <summary>
/// Marker component. BullDuck only targets colliders that carry it.
/// </summary>
public class BullTargetDuck : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
