using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a Toggle with its own on and off graphics. It redraws when the toggle changes and when it
/// is shown; ForceUpdate redraws at once, e.g. after SettingsManager sets isOn from the settings.
/// </summary>
public class CustomToggle : MonoBehaviour
{
    [SerializeField] private Toggle toggle;
    [SerializeField] private GameObject onGraphic;
    [SerializeField] private GameObject offGraphic;

    private void Awake()
    {
        toggle.onValueChanged.AddListener(isOn => ForceUpdate());
    }

    private void OnEnable()
    {
        ForceUpdate();
    }

    public void ForceUpdate()
    {
        onGraphic.SetActive(toggle.isOn);
        offGraphic.SetActive(!toggle.isOn);
    }
}
