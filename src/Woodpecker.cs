/*
 * Sends out the woodpecker up to three times at random intervals and drops the iced duck once the
 * last run is reported complete. Start picks the first delay and activates the timer. Update
 * counts down and calls StartPecker, which starts PeckerMove's routine and picks a new delay.
 * CompletePecker triggers the fall once the count has reached the maximum.
 */
using UnityEngine;

public class Woodpecker : MonoBehaviour
{
    [SerializeField] private RandomValues<float> timeSpawnPecker;
    [SerializeField] private PeckerMove peckerMove;

    [Header("Iced Duck")]
    [SerializeField] private IcedDuck icedDuck;

    private bool isActive;
    private float peckerTimer;
    private int peckerCount;

    private int maxPecker;

    // Start is called before the first frame update
    void Start()
    {
        // Delay drawn between the configured min and max values.
        peckerTimer = Random.Range(timeSpawnPecker.minValue, timeSpawnPecker.maxValue);
        maxPecker = 3;

        isActive = true;
    }

    // Update is called once per frame
    void Update()
    {
        // The timer stops counting once three runs have started, or after the duck has fallen.
        if (isActive && peckerCount < maxPecker)
        {
            peckerTimer -= Time.deltaTime;
            if (peckerTimer <= 0f)
                StartPecker();
        }
    }

    private void StartPecker()
    {
        peckerMove.StartRoutine();
        peckerCount += 1;
        peckerTimer = Random.Range(timeSpawnPecker.minValue, timeSpawnPecker.maxValue);
    }

    public void CompletePecker()
    {
        Debug.Log("CompletePecker");
        // Completions reported before the third run has started do nothing; the one after it makes
        // the duck fall and stops further runs.
        if (peckerCount >= maxPecker)
        {
            icedDuck.Fall();
            isActive = false;
        }
    }
}
