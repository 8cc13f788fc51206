/*
 * Swaps two objects while the pointer hovers this UI element: toShow appears on enter and toHide
 * is hidden.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ShowCounterButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private GameObject toHide;
    [SerializeField] private GameObject toShow;

    public void OnPointerEnter(PointerEventData eventData)
    {
        toShow.SetActive(true);
        toHide.SetActive(false);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        toShow.SetActive(false);
        // On exit toHide comes back only while GeneralManager's SpawnStop is false; otherwise it
        // stays hidden.
        if(!GeneralManager.Instance.SpawnStop)
            toHide.SetActive(true);
    }
}
