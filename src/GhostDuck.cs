/*
 * Hides the duck's mesh and registers it with the camera's screenshot component through
 * AddDuckToEnable, removing it again when destroyed.
 */
using UnityEngine;

public class GhostDuck : MonoBehaviour
{
    private screenshot screenshot;

    [SerializeField]
    private MeshRenderer meshRenderer;

    void Start()
    {
        screenshot = Camera.main.GetComponent<screenshot>();
        screenshot.AddDuckToEnable(meshRenderer);
        meshRenderer.enabled = false;
    }

    void OnDestroy()
    {
        screenshot.RemoveDuckToEnable(meshRenderer);
    }
}
