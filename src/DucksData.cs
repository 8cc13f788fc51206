/*
 * Serializable snapshot of a DucksFile: new copies of its found, inventory and name lists, plus
 * whatever GetDecryptedCode returns as bunkerCode.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DucksData
{
    public List<string> ducksFound = new List<string>();
    public List<string> inventory = new List<string>();
    public List<DuckNames> duckNames = new List<DuckNames>();
    public string bunkerCode;

    /// <summary>
    /// The empty constructor leaves the lists empty and bunkerCode null.
    /// </summary>
    public DucksData() { }
    public DucksData(DucksFile ducksToSave)
    {
        ducksFound = new List<string>(ducksToSave.ducksFound);
        inventory = new List<string>(ducksToSave.inventory);
        duckNames = new List<DuckNames>(ducksToSave.duckNames);
        bunkerCode = ducksToSave.GetDecryptedCode();
    }
}
