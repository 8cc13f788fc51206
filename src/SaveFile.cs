using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The running game's save. Save and Load take the slot the save menu hands over.
/// </summary>
public class SaveFile : MonoBehaviour
{
    public float spawnCounter = 0;
    public float nextSpawnTime = 0;
    public float spawnAccumulator = 0;
    public bool isLoading = false;
    public List<string> inSceneDucks = new List<string>();
    public int maxDucks = 0;
    public List<string> sets = new List<string>();
    public string stageID;

    public void Save(int slot)
    {
        SaveSystem.Save(this, slot);
    }

    public void Load(int slot)
    {
        var data = new GameData();
        if (SaveSystem.Load(ref data, slot))
        {
            spawnCounter = data.spawnCounter;
            nextSpawnTime = data.nextSpawnTime;
            spawnAccumulator = data.spawnAccumulator;
            inSceneDucks = new List<string>(data.inSceneDucks);
            maxDucks = data.maxDucks;
            sets = new List<string>(data.sets);
            stageID = data.stageID;
            // GeneralManager reads this on Start to respawn the saved ducks and timer.
            isLoading = true;
        }
        else
        {
            isLoading = false;
        }
    }
}
