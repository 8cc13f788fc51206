using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of the duck book.
/// </summary>
public class DuckUI : MonoBehaviour
{
    public string duckID;
    [SerializeField] private GameObject lockedGraphic;
    [SerializeField] private GameObject foundGraphic;
    [SerializeField] private Text nameText;

    /// <summary>
    /// Shows the duck as found.
    /// </summary>
    public void Activate()
    {
        lockedGraphic.SetActive(false);
        foundGraphic.SetActive(true);
    }

    public void SetName(string newName)
    {
        nameText.text = newName;
    }

    /// <summary>
    /// Called by the name field's end-edit event: saves the name and tells the ducks.
    /// </summary>
    public void OnNameEdited(string newName)
    {
        SetName(newName);
        DucksFile ducks = Saves.instance.GetDucks();
        ducks.SetDuckName(duckID, newName);
        ducks.Save();
        DuckUIManager.instance.OnDuckNameChanged?.Invoke(duckID, newName);
    }
}
