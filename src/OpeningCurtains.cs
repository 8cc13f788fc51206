/*
 * Scales both curtains from unit scale to finalScale over duration seconds, counted from Start,
 * then disables itself.
 */
using UnityEngine;

public class OpeningCurtains : MonoBehaviour
{

    HotspotIdentifier hotspotToEnable;
    float animationStartedAt;

    [SerializeField] GeneralManager generalManager;
    [SerializeField] Transform curtainR;
    [SerializeField] Transform curtainL;
    [SerializeField] float duration;
    [SerializeField] Vector3 finalScale;

    // Start is called before the first frame update
    void Start()
    {
        hotspotToEnable = GetComponent<HotspotIdentifier>();
        animationStartedAt = Time.time;
    }

    void FixedUpdate()
    {
        // For example, with duration 2, one second in gives time 0.5 and the midpoint scale. Lerp
        // clamps values past 1, so the last step lands exactly on finalScale.
        float time = (Time.time - animationStartedAt) / duration;
        var scale = Vector3.Lerp(Vector3.one, finalScale, time);
        curtainR.localScale = scale;
        curtainL.localScale = scale;
        if (time >= 1)
        {
            this.enabled = false;
        }
    }
}
