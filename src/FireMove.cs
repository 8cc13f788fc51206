/*
 * Makes a light flicker and its object drift around its starting local position, both driven by
 * time-based Perlin noise. Start stores a per-instance random offset, the Light component and the
 * starting position. Update then samples noise each frame to set the light's intensity and range
 * and, unless noMove is set, to move the object. Because the offset differs per instance, several
 * fires on screen do not flicker in step.
 */
using UnityEngine;

public class FireMove : MonoBehaviour
{
    public bool noMove;
    public float LightInt;
    public float LightRange;
    private float m_Rnd;
    private Light m_Light;
    private bool m_Burning = true;
    private Vector3 begPos;
    public float MoveMulti = 1f;

    // Use this for initialization
    void Start()
    {
        // Random offset in [0, 0.4] shifts where on the noise field this instance samples.
        m_Rnd = Random.value * 0.4f;
        m_Light = GetComponent<Light>();
        begPos = transform.localPosition;
    }


    // Update is called once per frame
    void Update()
    {


        // Intensity and range read the same noise sample, so both rise and fall together by up to
        // 0.6 above their base values.
        if (m_Burning)
        {
            //flicker the light when burning
            m_Light.intensity = LightInt + Mathf.PerlinNoise(m_Rnd + Time.time, m_Rnd + 1f + Time.time) * 0.6f;
            m_Light.range = LightRange + Mathf.PerlinNoise(m_Rnd + Time.time, m_Rnd + 1f + Time.time) * 0.6f;


            //move the flame
            float randomX = Mathf.PerlinNoise(m_Rnd + 0f + Time.time * 0.6f, m_Rnd + 1f + Time.time * 0.6f) * 0.5f;
            // Each axis samples the noise field at different coordinates, and time is scaled by
            // 0.6 so movement is slower than the flicker; each offset is in [0, 0.5].
            float randomY = Mathf.PerlinNoise(m_Rnd + 2f + Time.time * 0.6f, m_Rnd + 3f + Time.time * 0.6f) * 0.5f;
            float randomZ = Mathf.PerlinNoise(m_Rnd + 4f + Time.time * 0.6f, m_Rnd + 5f + Time.time * 0.6f) * 0.5f;
            if (!noMove)
            {
                // The offset is applied from begPos rather than the current position, so the flame
                // never drifts away over time; MoveMulti scales the wander.
                transform.localPosition = begPos + new Vector3(randomX, randomY, randomZ) * MoveMulti;
            }
        }
    }
    public void Extinguish()
    {

    }
}
