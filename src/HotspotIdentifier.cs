/*
 * Tags a scene object with a hotspot ID set in the inspector; FirstClueRadio passes it to
 * GeneralManager to look up the Hotspot.
 */
using UnityEngine;

public class HotspotIdentifier : MonoBehaviour
{
    [SerializeField] private int hotspotID;

    public int GetHotspotID()
    {
        return hotspotID;
    }
}
