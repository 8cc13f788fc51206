/*
 * Keeps can objects in the scene in step with the inventory. At Start it replays the whole
 * inventory: each found-can object whose related item is held is shown, and each pickable Addable
 * whose item is held is hidden. After that, each newly added item only shows its matching found
 * can.
 */
using UnityEngine;

public class CanEvent : MonoBehaviour
{
    [System.Serializable] public class Cans
    {
        public Item RelatedItem;
        public GameObject Can;
    }

    [SerializeField] private Addable[] activeCans;
    [SerializeField] private Cans[] foundCans;

    private void Awake()
    {
        // Subscribing in Awake needs InventoryManager.Instance to be set already; OnDestroy
        // removes the handler again.
        InventoryManager.Instance.OnItemAddedToInventory += UpdateMission;
    }

    private void Start()
    {
        CheckMissionProgresses();
    }

    private void OnDestroy()
    {
        InventoryManager.Instance.OnItemAddedToInventory -= UpdateMission;
    }

    private void UpdateMission(Item foundItem)
    {
        foreach (Cans cans in foundCans)
        {
            SetCan(foundItem, cans);
        }
    }

    /// <summary>
    /// Example: with item "A" held, a foundCans entry for "A" is activated and an activeCans entry
    /// whose related item is "A" is deactivated.
    /// </summary>
    void CheckMissionProgresses()
    {
        var inventory =  InventoryManager.Instance.GetInventory();
        var inventoryList = new System.Collections.Generic.List<Item>(inventory);
        for (int i = 0; i < inventoryList.Count; i++)
        {
            for (int j = 0; j < foundCans.Length; j++)
            {
                SetCan(inventoryList[i], foundCans[j]);
            }
        }

        for (int i = 0; i < activeCans.Length; i++)
        {
            for (int j = 0; j < inventoryList.Count; j++)
            {
                if (inventoryList[j].GetID() == activeCans[i].GetRelatedItem().GetID())
                {
                    activeCans[i].gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Items match by ID string, not by asset reference.
    /// </summary>
    private void SetCan(Item foundItem, Cans foundCan)
    {
        if (foundItem.GetID() == foundCan.RelatedItem.GetID())
        {
            foundCan.Can.SetActive(true);
        }
    }
}
