/*
 * Tints a cloud particle system by the Enviro clock hour, once 0.5 s after Start and again on
 * every hour event. Hours 9 to 15 use CloudColors[0], hours 6–8 and 16–18 use CloudColors[1], and
 * all other hours use CloudColors[2].
 */
using Enviro;
using UnityEngine;

public class CloudsColor : MonoBehaviour
{
    public Color[] CloudColors;

    ParticleSystem cloudFx;

    void Start()
    {
        cloudFx = GetComponent<ParticleSystem>();
        EnviroManager.instance.OnHourPassed += () => { HourPassed(); };
        Invoke("HourPassed", 0.5f);
    }

    public void HourPassed()
    {
        if (EnviroManager.instance.Time.hours >= 9 && EnviroManager.instance.Time.hours <= 15)
        {
            cloudFx.startColor = CloudColors[0];
        }
        else if (
            EnviroManager.instance.Time.hours < 9 && EnviroManager.instance.Time.hours > 5 ||
            EnviroManager.instance.Time.hours > 15 && EnviroManager.instance.Time.hours < 19
        )
        {
            cloudFx.startColor = CloudColors[1];
        }
        else if (EnviroManager.instance.Time.hours <= 5 || EnviroManager.instance.Time.hours >= 19)
        {
            cloudFx.startColor = CloudColors[2];
        }
    }
}
