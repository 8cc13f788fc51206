/*
 * Asset mapping stage ids to localized names; SaveSlot uses it to show the saved stage's name.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "stageName", menuName = "PPD/Stage Names")]
public class StageName : ScriptableObject
{
    public StagesNames[] stages;
    public LocalizedString GetName(string id)
    {
        // Searches linearly: the first entry with the id wins, and null is returned when no entry
        // matches.
        for (int i = 0; i < stages.Length; i++)
        {
            if (id == stages[i].GetID())
                return stages[i].GetName();
        }
        return null;
    }

    /// <summary>
    /// One id and name pair, serializable so the array can be edited on the asset.
    /// </summary>
    [System.Serializable]
    public class StagesNames
    { 
        [SerializeField] private string stageID;
        [SerializeField] private LocalizedString stageName;

        public string GetID() { return stageID; }
        public LocalizedString GetName() { return stageName; }
    }
}
