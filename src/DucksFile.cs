using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The collection save shared by all slots: found ducks, inventory item IDs, names given in the
/// duck book and the bunker code.
/// </summary>
public class DucksFile : MonoBehaviour
{
    public List<string> ducksFound = new List<string>();
    public List<string> inventory = new List<string>();
    public List<DuckNames> duckNames = new List<DuckNames>();
    private string bunkerCode;

    public void Save()
    {
        SaveSystem.SaveDucks(this);
    }

    /// <summary>
    /// A load that finds no code makes a random four-digit one and saves it, so the code stays the
    /// same from then on.
    /// </summary>
    public void Load()
    {
        var data = new DucksData();
        if (SaveSystem.LoadDucks(ref data))
        {
            ducksFound = new List<string>(data.ducksFound);
            inventory = new List<string>(data.inventory);
            duckNames = new List<DuckNames>(data.duckNames);
            bunkerCode = data.bunkerCode;
        }
        else
        {
            ducksFound = new List<string>();
            inventory = new List<string>();
            duckNames = new List<DuckNames>();
            bunkerCode = null;
        }

        if (string.IsNullOrEmpty(bunkerCode))
        {
            bunkerCode = Random.Range(0, 10000).ToString("D4");
            Save();
        }
    }

    public string GetDuckName(string duckID)
    {
        for (int i = 0; i < duckNames.Count; i++)
        {
            if (duckNames[i].duckID == duckID)
                return duckNames[i].duckName;
        }
        return null;
    }

    /// <summary>
    /// Replaces the duck's saved name or adds it. The file is written by Save.
    /// </summary>
    public void SetDuckName(string duckID, string newName)
    {
        for (int i = 0; i < duckNames.Count; i++)
        {
            if (duckNames[i].duckID == duckID)
            {
                duckNames[i].duckName = newName;
                return;
            }
        }
        duckNames.Add(new DuckNames { duckID = duckID, duckName = newName });
    }

    public string GetDecryptedCode()
    {
        return bunkerCode;
    }
}
