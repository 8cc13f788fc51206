/*
 * LightFire starts the fire effect and its optional sound, enables the linked MagmaDuck, turns on
 * a FireworkDuck when IsFirework is set, and unlocks OnFire. TurnOff stops the effect, sound and
 * magma.
 */
using UnityEngine;

public class FlammableDuck : MonoBehaviour
{
    public MagmaDuck magma;
    public ParticleSystem VfxFire;
  
    public bool OnFire,IsFirework;
    [SerializeField]
    protected AudioSource fireAudio;
    void Start()
    {
       if(magma)
        magma.enabled = false; 
    }

    public virtual void LightFire()
    {
        VfxFire.Play();
        if(fireAudio)
            fireAudio.Play();
        OnFire = true;
        if(magma)
            magma.enabled = true;

        if (IsFirework)
            GetComponent<FireworkDuck>().TurnOn();

        if (!AchievementsManager.IsDone(AchievementType.OnFire))
            AchievementsManager.UnlockAchievement(AchievementType.OnFire);
    }

    public void TurnOff()
    {
        if(magma)
            magma.enabled = false;
        VfxFire.Stop();
        if(fireAudio)
            fireAudio.Stop();
        OnFire = false;
    }
  
}
