/*
 * Asset describing one playable stage: the id stored in saves and looked up by StageManager, the
 * addressable scene to load, the DLC it belongs to, and its shown name and image.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization;

[CreateAssetMenu(fileName = "New Stage...", menuName = "PPD/Stage")]
public class Stage : ScriptableObject
{
    [SerializeField] private string stageID;
    [SerializeField] private AssetReference sceneAsset;
    [SerializeField] private DLC boundDLC;
    [Header("Stage Info")]
    [SerializeField] private LocalizedString stageName;
    [SerializeField] private Sprite stageImage;

    //Getters
    public string GetID() { return stageID; }
    public AssetReference GetScene() { return sceneAsset; }
    public DLC GetBoundDLC() { return boundDLC; }
    public LocalizedString GetStageName() { return stageName; }
    public Sprite GetStageImage() { return stageImage; }
}
