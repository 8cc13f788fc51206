/*
 * Every few seconds, picks a new speed between RandomSpeeds.x and .y and writes it to the
 * Animator's speed parameter.
 */
using UnityEngine;

public class RandomDuck : MonoBehaviour
{
    public Vector2 RandomSpeeds;
    public float RandSpeed;
    public float RandTime;
    public float Timer;
    Animator anim;

    DuckManager duckManager;

    void Start()
    {
        anim = GetComponent<Animator>();
        // The integer overload excludes its maximum, so the interval is a whole number from 5 to
        // 9.
        RandTime = UnityEngine.Random.Range(5, 10);
        RandSpeed = UnityEngine.Random.Range(RandomSpeeds.x, RandomSpeeds.y);
        anim.SetFloat("speed", RandSpeed);
    }

   
    void Update()
    {

        Timer += Time.deltaTime;
        if (Timer >= RandTime)
        {
            RandTime = UnityEngine.Random.Range(5, 10);
            RandSpeed = UnityEngine.Random.Range(RandomSpeeds.x, RandomSpeeds.y);
            anim.SetFloat("speed", RandSpeed);
            Timer = 0;
        }
    }
}
