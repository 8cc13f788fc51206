/*
 * Sets itself as Owner of each active Magnet in its children.
 */
using UnityEngine;

public class MagnetDuck : MonoBehaviour
{
    Magnet[] magnets;
    void Start()
    {
        magnets = GetComponentsInChildren<Magnet>();

        for(int i=0; i<magnets.Length; i++)
        {
            magnets[i].Owner = this;
        }    
    }
}
