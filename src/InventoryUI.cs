/*
 * Builds the inventory panel: one prefab instance per held item under inventorySpawn, each showing
 * the item's preview, and the open button shown once any item exists. Start subscribes for new
 * items and then replays the items already held, so items loaded earlier also appear.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InventoryUI : MonoBehaviour
{
    [SerializeField] private Transform inventorySpawn;
    [SerializeField] private Button openButton;

    [SerializeField] private GameObject inventoryItemPrefab;

    private List<GameObject> itemsAdded = new List<GameObject>();


    // Start is called before the first frame update
    void Start()
    {
        InventoryManager.Instance.OnItemAddedToInventory += OnItemAdded;

        var inventory = InventoryManager.Instance.GetInventory();
        var inventoryList = new System.Collections.Generic.List<Item>(inventory);

        for (int i = 0; i < inventoryList.Count; i++)
        {
            OnItemAdded(inventoryList[i]);
        }
    }

    void OnDestroy()
    {
        // Unsubscribing stops a destroyed panel from receiving later additions.
        InventoryManager.Instance.OnItemAddedToInventory -= OnItemAdded;
    }

    public void OnItemAdded(Item itemAdded)
    {
        GameObject spawnableItem = Instantiate(inventoryItemPrefab, inventorySpawn);
        openButton.gameObject.SetActive(true);
        // The prefab must carry an InventoryItemUI component.
        spawnableItem.GetComponent<InventoryItemUI>().Setup(itemAdded.GetPreview());
        itemsAdded.Add(spawnableItem);
    }
}
