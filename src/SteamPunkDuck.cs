/*
 * Jet-pack variant of FlammableDuck. LightFire starts StartNavigation only when the duck is not
 * already burning and not in IsNoAction. StartNavigation waits, plays the fire and steam effects,
 * applies forward thrust for navigationDuration, then clears it and resets OnFire so the duck can
 * be lit again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A powereful jet-pack duck.
/// </summary>
public class SteamPunkDuck : FlammableDuck
{   
    [SerializeField] protected float navigationSpeed = 30f;
    [SerializeField] protected float navigationDuration = 5f;
    [SerializeField] protected float startNavigationDelay = 2f;
    protected ConstantForce constForce;
    protected DuckManager dm;
    [SerializeField] protected Animator animator;

    //AUDIO ADDITION
    [SerializeField] private AudioSource steamSource;
    [SerializeField] private AudioClip steamStartSound;
    [SerializeField] private AudioClip steamEndSound;

    private void Awake()
    {
        constForce = GetComponent<ConstantForce>();
        dm = GetComponent<DuckManager>();
    }
    
    //APPLICA FORZA CONTINUA CONTRO SPINTA
    protected IEnumerator StartNavigation()
    {
        // This fixed 2-second wait comes before startNavigationDelay, so with the defaults thrust
        // begins 4 seconds after lighting.
        yield return new WaitForSeconds(2f);
        VfxFire.Play();

        steamSource.PlayOneShot(steamStartSound);
        steamSource.Play();

        yield return new WaitForSeconds(startNavigationDelay);
        constForce.relativeForce = new Vector3(0f, 0f, navigationSpeed);
        yield return new WaitForSeconds(navigationDuration);
        // The force is set to zero outright rather than subtracted, which drops any other relative
        // force as well.
        constForce.relativeForce = Vector3.zero;
        VfxFire.Stop();

        steamSource.PlayOneShot(steamEndSound);
        steamSource.Stop();

        OnFire = false;
        animator.SetBool("isOn", false);

    }
    
    public override void LightFire()
    {
        if (!OnFire && !dm.IsNoAction)
        {
            animator.SetBool("isOn", true);
            if(fireAudio)
            {
                fireAudio.Play();
            }
            // Setting OnFire here blocks relighting until StartNavigation clears it at the end of
            // its run.
            OnFire = true;
            StartCoroutine(StartNavigation());
        }
    }
}
