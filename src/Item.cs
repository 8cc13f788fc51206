/*
 * ScriptableObject asset describing one inventory item: a string ID, a localized name and a
 * preview sprite. The ID is what inventory code compares and saves.
 */
using UnityEngine.Localization;
using UnityEngine;

[CreateAssetMenu(fileName = "Item", menuName = "PPD/Inventory/Item")]
public class Item : ScriptableObject
{
    [SerializeField] private string ID;
    [SerializeField] private LocalizedString itemName;
    [SerializeField] private Sprite previewSprite;

    public string GetID()
    {
        return this.ID;
    }

    public LocalizedString GetName()
    {
        return this.itemName;
    }

    public string GetLocalizedName()
    {
        // Resolves the name now, for the active locale.
        return this.itemName.GetLocalizedString();
    }

    public Sprite GetPreview()
    {
        return this.previewSprite;
    }
}
