/*
 * Runs a heater that, once lit, shows fire and steam effects and enables a warm collider for a
 * random time, then switches itself off. Start calls TurnOff so the heater begins unlit.
 */
using UnityEngine;

public class Heater : MonoBehaviour
{

    [Header("Timer")] [SerializeField] private float timerMin = 10.0f;
    [SerializeField] private float timerMax = 99.0f;

    [Space] public bool Heating;
    public GameObject VfxFire;
    public ParticleSystem[] VfxSteam;
    public Collider warmCollider;
    private float turnOffTimer;

    private void Start()
    {
        TurnOff();
    }

    private void Update()
    {
        if (!Heating) return;

        // The check comes before the decrement, so shutdown happens on the first frame after the
        // timer has reached zero or below.
        if (turnOffTimer <= 0)
        {
            TurnOff();
            return;
        }
        
        turnOffTimer -= Time.deltaTime;
    }

    public void LightFire()
    {
        warmCollider.gameObject.SetActive(true);
        VfxFire.SetActive(true);

        foreach (var ps in VfxSteam)
        {
            ps.gameObject.SetActive(true);
            ps.Play();
        }

        // The duration in seconds is drawn between timerMin and timerMax, 10 to 99 by default.
        turnOffTimer = Random.Range(timerMin, timerMax);
        Heating = true;

        // The HotTub achievement is unlocked only on the first lighting that finds it not yet
        // done.
        if (!AchievementsManager.IsDone(AchievementType.HotTub))
        {
            AchievementsManager.UnlockAchievement(AchievementType.HotTub);
        }
    }
    public void TurnOff()
    {
        warmCollider.gameObject.SetActive(false);
        VfxFire.SetActive(false);

        foreach (var ps in VfxSteam)
        {
            // Each particle system is stopped before its object is deactivated.
            ps.Stop();
            ps.gameObject.SetActive(false);
        }

        Heating = false;
    }
}
