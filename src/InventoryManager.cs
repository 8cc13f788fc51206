/*
 * Persistent singleton that holds the player's items. Start restores items from the saved duck
 * file. AddItem accepts only items listed in activeItems and not yet held, raises
 * OnItemAddedToInventory, and by default rewrites and saves the ID list. Other scripts read the
 * list through GetInventory and copy it, so they need Awake to have set Instance first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class InventoryManager : MonoBehaviour
{
    public static InventoryManager Instance { get; private set; }

    [SerializeField] private List<Item> activeItems;

    private List<Item> inventoryItems;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            // The first instance survives scene loads; any later duplicate is destroyed.
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Debug.Log("A Inventory Manager is already active!");
            Destroy(gameObject);
        }

        this.inventoryItems = new List<Item>();
    }

    // Start is called before the first frame update
    void Start()
    {
        DucksFile ducks = Saves.instance.GetDucks();
        // Load must run before the loop so that ducks.inventory holds the saved IDs. Each ID is
        // added with save false, so restoring does not rewrite the file it reads from.
        ducks.Load();

        for (int i = 0; i < ducks.inventory.Count; i++)
        {
            AddItem(ducks.inventory[i], false);
        }
    }

    /// <summary>
    /// This is null until something subscribes, hence the ?.Invoke in AddItem.
    /// </summary>
    public UnityAction<Item> OnItemAddedToInventory;

    public IEnumerable<Item> GetInventory()
    {
        // Returns the live list itself, not a copy; the callers shown copy it into a new List
        // before looping.
        return inventoryItems;
    }

    // Aggiungi oggetto all'inventario
    public void AddItem(Item itemToAdd, bool save = true)
    {
        if (itemToAdd == null)
        {
            Debug.LogError("There was an error trying to load the item");
            return;
        }

        // Items are compared by ID string, so two assets with the same ID count as the same item.
        bool isActive = false;
        //Check if item is present in active items
        for (int i = 0; i < activeItems.Count; i++)
        {
            if (activeItems[i].GetID() == itemToAdd.GetID())
            {
                isActive = true;
                break;
            }
        }

        if (!isActive)
        {
            Debug.LogError("The item " + itemToAdd.GetLocalizedName() + " [ID:" + itemToAdd.GetID() + "] is currently not active in game! You should not see this message.");
            return;
        }

        bool isPresent = false;
        for (int i = 0; i < inventoryItems.Count; i++)
        {
            if (inventoryItems[i].GetID() == itemToAdd.GetID())
            {
                isPresent = true;
                break;
            }
        }

        // Example: adding an item with ID "key" twice logs a message on the second call, and
        // neither stores the item nor raises the event again.
        if (isPresent)
        {
            Debug.Log("The item " + itemToAdd.GetLocalizedName() + " [ID:" + itemToAdd.GetID() + "] is already in your inventory!");
            return;
        }

        inventoryItems.Add(itemToAdd);
        // Listeners run before the save below, and they already see the item in the in-memory
        // list.
        OnItemAddedToInventory?.Invoke(itemToAdd);

        if (save)
        {
            DucksFile ducks = Saves.instance.GetDucks();
            
            // The saved list is rebuilt from inventoryItems in order.
            ducks.inventory.Clear();

            for (int i = 0; i < inventoryItems.Count; i++)
            {
                ducks.inventory.Add(inventoryItems[i].GetID());
            }
            
            ducks.Save();
        }
    }

    public void AddItem(string id, bool save = true)
    {
        Item item = FindItemFromID(id);
        // An unknown ID yields null, which logs twice: once in FindItemFromID and once in the null
        // check.
        AddItem(item, save);
    }

    private Item FindItemFromID(string id)
    {
        for (int i = 0; i < activeItems.Count; i++)
        {
            if (activeItems[i].GetID() == id)
            {
                return activeItems[i];
            }
        }
        Debug.LogError("Item with ID [" + id + "] does not exists!");
        return null;
    }
}
