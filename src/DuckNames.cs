using UnityEngine;
/// <summary>
/// Class for notebook naming of the ducks, those can be edited indipendently from the duckName created on DuckManager
/// </summary>
[System.Serializable]
public class DuckNames 
{
    public string duckID;
    public string duckName;
}
