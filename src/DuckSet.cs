using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

/// <summary>
/// Duck Set scriptable object, contains all ducks in the Duck Set Asset File.
/// </summary>

[CreateAssetMenu(fileName = "New Set", menuName = "PPD/Set")]
public class DuckSet : ScriptableObject
{
    [SerializeField]
    private string setID;
    /// <summary>
    /// Bound DLC
    /// </summary>
    [SerializeField]
    private DLC boundDLC;
    /// <summary>
    /// common ducks
    /// </summary>
    [Header("Ducks")]
    [SerializeField]
    private List<DuckEntry> commonDucks;
    /// <summary>
    /// rare ducks
    /// </summary>
    [SerializeField]
    private List<DuckEntry> rareDucks;
    /// <summary>
    /// super rare ducks
    /// </summary>
    [SerializeField]
    private List<DuckEntry> superRareDucks;
    /// <summary>
    /// Counts all ducks inside the set
    /// </summary>
    public int TotalDucks { get => commonDucks.Count + rareDucks.Count + superRareDucks.Count; private set { } }

    public string GetID()
    {
        return setID;
    }
    public DLC GetBoundDLC()
    {
        return boundDLC;
    }
    /// <summary>
    /// The getters return the asset's live lists, so changes to them alter the asset itself.
    /// </summary>
    public List<DuckEntry> GetCommonDucks()
    {
        return commonDucks;
    }
    public List<DuckEntry> GetRareDucks()
    {
        return rareDucks;
    }
    public List<DuckEntry> GetSuperRareDucks()
    {
        return superRareDucks;
    }
}
