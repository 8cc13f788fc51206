/*
 * EnableNewQuack returns the replacement clip and remembers only the first clip passed to it;
 * DisableNewQuack returns that clip, or null before any enable.
 */
using UnityEngine;

public class QuackChanger : MonoBehaviour
{
    [SerializeField]
    private AudioClip newQuack;
    private AudioClip oldQuack;

   public AudioClip EnableNewQuack(AudioClip currentQuack)
    {
        if(oldQuack==null)
            oldQuack = currentQuack;
        return newQuack;
    }

    public AudioClip DisableNewQuack()
    {
        return oldQuack;
    }


}
