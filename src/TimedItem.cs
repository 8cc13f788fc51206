/*
 * Base for items that act after a random delay, drawn between randomTimeRange x and y seconds.
 * Update calls OnTimerEnd once and, if loop is set, draws a new delay.
 */
using UnityEngine;

public abstract class TimedItem : MonoBehaviour
{
    protected float timerEndAt;
    protected bool activated;
    /// <summary>
    /// Subclasses override this to add conditions that hold the timer back.
    /// </summary>
    public virtual bool Activated { get { return activated; } }

    [SerializeField] protected bool loop;
    [SerializeField] protected Vector2 randomTimeRange;
    
    protected virtual void Start()
    {
        ResetTimer();
    }

    protected void ResetTimer()
    {
        activated = true;
        timerEndAt = Time.time + Random.Range(randomTimeRange.x, randomTimeRange.y);
    }

    protected abstract void OnTimerEnd();

    protected virtual void Update()
    {
        if (Activated && Time.time > timerEndAt)
        {
            activated = false;
            OnTimerEnd();
            if (loop)
            {
                ResetTimer();
            }
        }
    }

    public void Deactivate()
    {
        loop = false;
        activated = false;
    }
}
