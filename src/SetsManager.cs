using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Central point for all the added Sets and controller for events regarding Sets
/// </summary>
public class SetsManager : MonoBehaviour
{
    /// <summary>
    /// contains all set present in the game, so the AppManager can easily iterate to add the base set.
    /// </summary>
    [SerializeField]
    List<DuckSet> duckSets;

    /// <summary>
    /// List with all the added sets, if you want to parse all the ducks present in the game, iterate through all the set.
    /// </summary>
    List<DuckSet> addedSets = new List<DuckSet>();

    /// <summary>
    /// event called when the added sets are modified, in DuckMenu gets all the active sets and set the spot in the Duck Book
    /// </summary>
    public Action<List<DuckSet>> OnModifiedSets;

    //STATIC REF
    public static SetsManager instance;

    /// <summary>
    /// Counts all loaded Ducks;
    /// </summary>
    public int TotalDucks { get { int totalDuck = 0; foreach (var addedSet in addedSets) { totalDuck += addedSet.TotalDucks; } return totalDuck; } private set { } }

    //CENTRAL POINT FOR ADDED DUCKS, IS THE REAL MANAGER FOR DUCK BOOK
    void Awake()
    {
        // The first instance survives scene loads, and any later copy destroys itself.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            
        }
        else
        {
            Debug.Log("A SetsManager already exists!");
            Destroy(gameObject);
            // Destroy is deferred until the end of the frame, so returning stops this copy from
            // doing more work.
            return;
        }  
    }

    /// <summary>
    /// Returns actually added sets
    /// </summary>
    /// <returns></returns>
    public List<DuckSet> GetAddedSets()
    {
        return addedSets;
    }

    /// <summary>
    /// Returns set matching with ID
    /// </summary>
    /// <param name="setID"></param>
    /// <returns></returns>
    public DuckSet GetSet(string setID)
    {
        // The lookup runs over all known sets, whether or not they have been added. An unknown ID
        // gives null.
        foreach(DuckSet set in duckSets)
        {
            if (set.GetID() == setID) { return set; }
        }
        return null;
    }
    /// <summary>
    /// Counts actually active sets
    /// </summary>
    /// <returns></returns>
    public int GetActiveSetsNumber()
    {
        return addedSets.Count;
    }

    /// <summary>
    /// Add new set with string init, used for adding sets through save.
    /// </summary>
    /// <param name="addedSet"></param>
    /// <param name="addToSave"></param>
    public void AddSet(string addedSet, bool addToSave = true)
    {
        DuckSet findSet = GetSet(addedSet);
        if (findSet != null)
            AddSet(findSet, addToSave);
    }
    /// <summary>
    /// Add loaded set class
    /// </summary>
    /// <param name="addedSet"></param>
    /// <param name="addToSave"></param>
    public void AddSet(DuckSet addedSet = null, bool addToSave = true)
    {
        if (addedSet != null)
        {
            addedSets.Add(addedSet);
            if (addToSave)
            {
                // Saves.instance must exist when addToSave is true.
                Saves.instance.GetSave().sets.Add(addedSet.GetID());
            }
            
        }
        else
        {
            foreach (DuckSet set in duckSets)
            {
                addedSets.Add(set);
            }
        }
        OnModifiedSets?.Invoke(addedSets);
    }
    /// <summary>
    /// Remove set using string, used for sets managed in Save class.
    /// </summary>
    /// <param name="addedSet"></param>
    public void RemoveSet(string addedSet)
    {
        DuckSet findSet = GetSet(addedSet);
        if (findSet != null)
            RemoveSet(findSet);
    }
    /// <summary>
    /// Remove loadedClass.
    /// </summary>
    /// <param name="removedSet"></param>
    public void RemoveSet(DuckSet removedSet = null)
    {
        if (removedSet != null)
        {
            addedSets.Remove(removedSet);
            Saves.instance.GetSave().sets.Remove(removedSet.GetID());
        }
        else
        {
            addedSets.Clear();
        }
        OnModifiedSets?.Invoke(addedSets);
    }
    /// <summary>
    /// Remove all added sets in one loop, used in unload sets vfx
    /// </summary>
    public void ClearSets()
    {
        addedSets.Clear();
    }
}
