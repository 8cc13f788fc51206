/*
 * Shows one inventory entry by putting the item's preview sprite into its Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryItemUI : MonoBehaviour
{
    [SerializeField] private Image previewImage;

    public void Setup(Sprite preview)
    {
        this.previewImage.sprite = preview;
    }
}
