using System;
using System.Collections.Generic;

[Serializable]
public class GameData
{
    public float spawnCounter = 0;
    public float nextSpawnTime = 0;
    public float spawnAccumulator = 0;
    public List<string> inSceneDucks = new List<string>();
    public int maxDucks = 0;
    public List<string> sets = new List<string>();
    // Left null when missing; SaveSystem.Load then falls back to "BaseStage".
    public string stageID;
    /// <summary>
    /// DateTime ticks of the moment it was saved, 0 when unknown.
    /// </summary>
    public long saveDate = 0;

    public GameData() { }
    public GameData(SaveFile saveToSave)
    {
        spawnCounter = saveToSave.spawnCounter;
        nextSpawnTime = saveToSave.nextSpawnTime;
        spawnAccumulator = saveToSave.spawnAccumulator;
        inSceneDucks = new List<string>(saveToSave.inSceneDucks);
        maxDucks = saveToSave.maxDucks;
        sets = new List<string>(saveToSave.sets);
        stageID = saveToSave.stageID;
        saveDate = DateTime.Now.Ticks;
    }
}
