using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The cyborg duck's scanning display: the typed target name and info, the target's picture and
/// the moving line shown while nothing is found.
/// </summary>
public class CyborgScanningGrid : MonoBehaviour
{
    public TextComposer TargetText;
    public TextComposer TargetInfoText;
    public Image TargetSprite;

    [SerializeField] private GameObject scanningLine;
    [SerializeField] private Sprite duckSprite;
    [SerializeField] private Sprite flamingoSprite;

    public bool IsScanning
    {
        get => scanningLine.activeSelf;
        set => scanningLine.SetActive(value);
    }

    public void SetTargetSprite(TargetSpriteType type)
    {
        TargetSprite.sprite = type == TargetSpriteType.Flamingo ? flamingoSprite : duckSprite;
    }
}
