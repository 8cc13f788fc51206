/*
 * Unlocks the radio hotspot once the first clue counts as found. Start subscribes to
 * GeneralManager's event and raises it itself when the inventory holds anything or a saved duck
 * name matches.
 */
using UnityEngine;

public class FirstClueRadio : MonoBehaviour
{
    [SerializeField] private HotspotIdentifier radioHotspot;

    private void Start()
    {
        GeneralManager.Instance.OnFirstClueDiscovered += GeneralManager_OnFirstClueDiscovered;
        var inventory =  InventoryManager.Instance.GetInventory();
        var inventoryList = new System.Collections.Generic.List<Item>(inventory);
        // The single | evaluates both sides, so the saved duck name is read even when the
        // inventory is not empty.
        if ((inventoryList.Count > 0) | Saves.instance.GetDucks().GetDuckName("Duck22Psichedelic") == "LSDina")
        {
            GeneralManager.Instance.OnFirstClueDiscovered(this, System.EventArgs.Empty);
        }
    }

    private void GeneralManager_OnFirstClueDiscovered(object sender, System.EventArgs e)
    {
        // The handler makes the hotspot with the matching ID clickable and moves the radio object
        // to the "Hotspots" layer.
        if (radioHotspot != null)
        {
            int id = radioHotspot.GetHotspotID();
            GeneralManager.Instance.GetHotspotFromID(id).IsClickable = true;
            radioHotspot.gameObject.layer = LayerMask.NameToLayer("Hotspots");
        }
    }
}
