/*
 * Loads stages as addressable scenes and shows the progress on a loading bar. A stage is picked by
 * id, by index through SetNextStage, or from a save slot. Each path records the stage id on the
 * current save before the scene load starts. Update moves the bar and duck image while the load
 * handle is valid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.UI;
using UnityEngine.Events;

public class StageManager : MonoBehaviour
{
    [SerializeField] private List<Stage> stages;

    [SerializeField] private Image duckLoading;
    [SerializeField] private Image barLoading;
    [SerializeField] private Transform duckEndPosition;

    Vector3 duckStartPos;
    Stage loadedStage = null;

    string stageToLoad;

    AsyncOperationHandle<SceneInstance> handle;

    public string NextStage => stageToLoad;

    private void Awake()
    {
        duckStartPos = duckLoading.transform.position;
    }

    private void Update()
    {

        // PercentComplete runs from 0 to 1, so the duck image moves between its start position and
        // duckEndPosition in step with the bar; at 0.5 it sits halfway.
        if (handle.IsValid())
        {
            barLoading.fillAmount = handle.PercentComplete;
            duckLoading.transform.position = Vector3.Lerp(duckStartPos, duckEndPosition.position, barLoading.fillAmount);
        }
    }

    public void LoadStage(string stageID)
    {
        Stage stage = GetStage(stageID);
        LoadStage(stage);
    }
    public void LoadStage(Stage baseStage)
    {
        // The id is stored before loading, so a later save names the stage being played.
        Saves.instance.GetSave().stageID = baseStage.GetID();
        StartCoroutine(LoadSceneAsync(baseStage));
    }
    /// <summary>
    /// Loads the stage chosen in the stage selector.
    /// </summary>
    public void LoadNextStage()
    {
        LoadStage(stageToLoad);
    }
    /// <summary>
    /// Loads the game saved in the slot that a save slot hands over: its sets replace the added ones,
    /// then its stage is loaded.
    /// </summary>
    public void LoadSave(int saveSlot)
    {
        SaveFile save = Saves.instance.GetSave();
        save.Load(saveSlot);
        SetsManager.instance.ClearSets();
        foreach (string set in save.sets)
            SetsManager.instance.AddSet(set, false);
        // save.stageID is read after save.Load, so the stage comes from the slot file.
        LoadStage(save.stageID);
    }

    System.Collections.IEnumerator LoadSceneAsync(Stage baseStage)
    {
        // LoadSceneMode.Single replaces the open scenes; the scene activates on load, with
        // priority 100.
        handle = Addressables.LoadSceneAsync(baseStage.GetScene(), UnityEngine.SceneManagement.LoadSceneMode.Single, true, 100);
        yield return handle;

        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            yield return handle.Result.ActivateAsync();
        }
    }
    internal void SetNextStage(int stageIndex)
    {
        // Throws when stageIndex is outside the stages list.
        stageToLoad = stages[stageIndex].GetID();
    }

    public Stage GetStage(string stageID)
    {
        // Returns the first stage whose id matches, or null when none does.
        for (int i = 0; i < stages.Count; i++)
        {
            if (stages[i].GetID() == stageID)
            {
                return stages[i];
            }
        }

        return null;
    }

    private int GetStageIndex(string stageID)
    {
        for (int i = 0; i < stages.Count; i++)
        {
            if (stages[i].GetID() == stageID)
            {
                return i;
            }
        }

        return -1;
    }

    public List<Stage> GetStages()
    {
        return stages;
    }
}
