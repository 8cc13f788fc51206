/*
 * Runs the bunker transition by fading a full-screen image to black while crossfading audio, then
 * switching the camera hot spot and fading back in. The status field chains the steps, because
 * FadeToBlack calls OnFadeCompleted at its end. Entering becomes Inside, and Exiting becomes
 * Invisible. The fade-in after an exit then reaches the Invisible branch, which hides this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class BunkerMgr : MonoBehaviour
    
{

    // Class to manage the black effect when entering and exiting the bunker and the audio
    BunkerStatus status;
    [SerializeField]
    private Image blackScreen;
    [SerializeField]
    private GeneralManager generalManager;
    [SerializeField]
    private AudioSourcesController ambient;
    [SerializeField]
    private AudioSourcesController radio;
    [SerializeField]
    private AudioMixerController poolSFX;
    // Events called from the Pool Controllers when the players enter or exit the pool
    public void OnBunkerEnter()
    {
        status = BunkerStatus.Entering;
        // The object is activated before the coroutine starts, because StartCoroutine cannot run
        // on an inactive GameObject.
        gameObject.SetActive(true);
        // Button switching of hot spots stays off for the whole bunker stay and is turned back on
        // only when the exit fade completes.
        generalManager.CanSwitchHotSpotWithButton = false;
        StartCoroutine(FadeToBlack(true, 0f));
        radio.StartFadeDown(3f);
        poolSFX.StartFadeDown(3f);
    }
    public void OnBunkerExit()
    {
        status = BunkerStatus.Exiting;
        StartCoroutine(FadeToBlack(true, 0f));
        ambient.StartFadeDown(3f);
    }
    void OnFadeCompleted()
    {
        // Apply the change of camera after the fade, audio changes accordingly
        if(status == BunkerStatus.Entering)
        {
            generalManager.SwitchSunChair(4);
            status = BunkerStatus.Inside;
            StartCoroutine(FadeToBlack(false, 3f));
            // Passing 0 keeps the ambient volumes that ambient loaded in its last StartFadeDown or
            // Awake, instead of a fixed level.
            ambient.StartFadeUp(6f, 0);
        }
        else if (status == BunkerStatus.Exiting)
        {
            status = BunkerStatus.Invisible;
            generalManager.SwitchSunChair(0);
            StartCoroutine(FadeToBlack(false, 3f));
            generalManager.CanSwitchHotSpotWithButton = true;
            radio.StartFadeUp(6f, 0);
            poolSFX.StartFadeUp(3f);
        }
        else if (status == BunkerStatus.Invisible)
        {
            // This runs after the fade-in that follows an exit, so the manager deactivates itself
            // until the next entry.
            gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Alpha changes by deltaTime times fadeSpeed each frame, so the default 0.5 takes about 2
    /// seconds to go from 0 to 1.
    /// </summary>
    IEnumerator FadeToBlack(bool fadeToBlack = true, float delay = 0, float fadeSpeed = 0.5f)
    {
        yield return new WaitForSeconds(delay);
        if (fadeToBlack)
        {
            blackScreen.gameObject.SetActive(true);
            while (blackScreen.color.a < 1)
            {
                Color color = blackScreen.color;
                color.a += Time.deltaTime * fadeSpeed;
                blackScreen.color = color;
                yield return null;
            }
        }
        else
        {
            while (blackScreen.color.a > 0)
            {
                Color color = blackScreen.color;
                color.a -= Time.deltaTime * fadeSpeed;
                blackScreen.color = color;
                yield return null;
            }

            blackScreen.gameObject.SetActive(false);
        }
        OnFadeCompleted();
    }
}
