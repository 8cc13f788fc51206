using UnityEngine;
using UnityEngine.AddressableAssets;

/// <summary>
/// Serializable Duck Entry class, used on the Scriptable Object
/// </summary>
[System.Serializable]
public class DuckEntry
{
    /// <summary>
    /// Insert ID here (prefabID)
    /// </summary>
    public string duckID;

    /// <summary>
    /// Addressable Reference
    /// </summary>
    public AssetReference duckRef;

    //DO NOT USE GAME OBJECT
}
