/*
 * Stage picker that lets the player step through StageManager's stages, shows each one's localized
 * name and preview image, and confirms a choice. The preview is tinted with the locked or unlocked
 * color depending on whether the stage's bound DLC passes DLCManager's check. SetStage hands the
 * chosen index to StageManager and then raises OnClick so other UI can advance. A stage without a
 * bound DLC is always shown unlocked and set at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StageSelector : MonoBehaviour
{
    [SerializeField] DLCManager dlcManager;
    List<Stage> stages = new List<Stage>();
    public UnityEvent OnClick = new UnityEvent();

    [Header("Stage Preview")]
    [SerializeField] Text stageNameText;
    [SerializeField] Image stagePreviewImage;
    [SerializeField] Color stageUnlocked, stageLocked;

    StageManager stageManager;
    /// <summary>
    /// Index into stages; starts at 0 and is clamped to the list's bounds by AdvanceStage and
    /// BackStage.
    /// </summary>
    int stageIndex;

    void Start()
    {
        stageManager = GetComponent<StageManager>();

        // The stage list comes from a StageManager on the same GameObject, and the first preview
        // is drawn right away.
        stages = stageManager.GetStages();
        ChooseStage();
    }
    public void Setup()
    {
        ChooseStage();
    }
    public void AdvanceStage()
    {
        // At the last stage, advancing leaves the index in place but still redraws the preview.
        if (stageIndex < stages.Count - 1)
        {
            stageIndex += 1;
        }
        ChooseStage();
    }
    public void BackStage()
    {
        if (stageIndex > 0)
        {
            stageIndex -= 1;
        }
        ChooseStage();
    }
    public void SetStage()
    {
        // For a DLC-bound stage, setting the stage and raising OnClick run inside the callback
        // passed to CheckDLC, so they happen only when DLCManager invokes it.
        if (stages[stageIndex].GetBoundDLC() != null)
            dlcManager.CheckDLC(stages[stageIndex].GetBoundDLC().GetDLCEnum(), () =>
            {
                Debug.Log("Setting next stage");
                stageManager.SetNextStage(stageIndex);
                Debug.Log("Loading next UI");
                OnClick?.Invoke();
            });
        else
        {
            Debug.Log("Setting next stage");
            stageManager.SetNextStage(stageIndex);
            Debug.Log("Loading next UI");
            OnClick?.Invoke();
        }
    }

    void ChooseStage()
    {
        // Needs a non-empty stages list; with none, indexing throws.
        stageNameText.text = stages[stageIndex].GetStageName().GetLocalizedString();
        stagePreviewImage.sprite = stages[stageIndex].GetStageImage();

        if (stages[stageIndex].GetBoundDLC() != null)
        {
            // This overload of CheckDLC returns the ownership result directly and only picks the
            // tint.
            if (dlcManager.CheckDLC(stages[stageIndex].GetBoundDLC().GetDLCEnum()))
                stagePreviewImage.color = stageUnlocked;
            else
                stagePreviewImage.color = stageLocked;
        }
        else
            stagePreviewImage.color = stageUnlocked;
    }
}
