/*
 * Ties one content set to a toggle and a store button. Setup shows either the toggle or the store
 * button depending on ownership. OpenStore opens the shop for the set's bound DLC, and Set adds or
 * removes the set through SetsManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetToggle : MonoBehaviour
{
    public string setID;
    [SerializeField] private bool alwaysActive;
    [SerializeField] private Toggle toggleSelector;
    [SerializeField] private Button storeButton;
    public void Setup(bool hasDLC)
    {
        // alwaysActive treats the set as owned, so it never shows the store button.
        if (alwaysActive)
            hasDLC = true;
        storeButton.gameObject.SetActive(!hasDLC);
        toggleSelector.gameObject.SetActive(hasDLC);
        toggleSelector.isOn = hasDLC;
    }
    public void OpenStore()
    {
        // Resolves the DLC through SetsManager by setID, so setID must name a set with a bound
        // DLC.
        DLCs dlc = SetsManager.instance.GetSet(setID).GetBoundDLC().GetDLCEnum();
        FindObjectOfType<DLCManager>().OpenShop(dlc);
    }
    public Toggle GetToggle()
    {
        return toggleSelector;
    }
    public void Set(bool isOn)
    {
        // The true argument is passed along to SetsManager.AddSet.
        if(isOn)
            SetsManager.instance.AddSet(setID, true);
        else
            SetsManager.instance.RemoveSet(setID);
    }
}
