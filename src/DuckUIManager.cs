using System;
using UnityEngine;

/// <summary>
/// The duck book. Its entries are the DuckUI children; names typed in them are raised through
/// OnDuckNameChanged.
/// </summary>
public class DuckUIManager : MonoBehaviour
{
    public static DuckUIManager instance;

    /// <summary>
    /// (duckID, name). The duckID "CHANGE" only asks the ducks to refresh their label visibility.
    /// </summary>
    public Action<string, string> OnDuckNameChanged;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Looks among the children, inactive ones included, or returns null.
    /// </summary>
    public DuckUI GetUI(string duckID)
    {
        foreach (DuckUI duckUI in GetComponentsInChildren<DuckUI>(true))
        {
            if (duckUI.duckID == duckID)
                return duckUI;
        }
        return null;
    }

    /// <summary>
    /// The name saved in DucksFile, or null if the duck was never named.
    /// </summary>
    public DuckNames GetDuckName(string duckID)
    {
        foreach (DuckNames duckName in Saves.instance.GetDucks().duckNames)
        {
            if (duckName.duckID == duckID)
                return duckName;
        }
        return null;
    }
}
