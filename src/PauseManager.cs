using UnityEngine;

/// <summary>
/// Escape pauses and resumes the game. While IsPaused, GeneralManager and the mouse look stop
/// updating. On a view that can't be paused, Escape moves to that view's HotspotToGoOnEsc instead.
/// </summary>
public class PauseManager : MonoBehaviour
{
    [SerializeField] private GameObject pauseMenu;

    public bool IsPaused { get; private set; }

    private void Update()
    {
        if (!Input.GetKeyDown(KeyCode.Escape))
            return;

        if (IsPaused)
        {
            ResumeGame();
        }
        else if (GeneralManager.Instance.CanPause(out int hotspot))
        {
            PauseGame();
        }
        else
        {
            GeneralManager.Instance.SwitchSunChair(hotspot);
        }
    }

    /// <summary>
    /// Also called by Addable to stop the game while the inventory is shown.
    /// </summary>
    public void PauseGame()
    {
        IsPaused = true;
        pauseMenu.SetActive(true);
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    private void ResumeGame()
    {
        IsPaused = false;
        pauseMenu.SetActive(false);
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }
}
