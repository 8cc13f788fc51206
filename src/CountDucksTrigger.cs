/*
 * Counts distinct ducks entering a trigger volume and sets NoAction on each one. The turnstile
 * closes once the count reaches NumDucksToCloseGate, and ResetCounter empties the list for the
 * next round.
 */
using System.Collections.Generic;
using UnityEngine;

public class CountDucksTrigger : MonoBehaviour
{
    public int NumDucksToCloseGate = 3;
    public TurnStile TurnStile;
    private List<DuckManager> ducksInTurnstile;

    void Awake()
    {
        ducksInTurnstile = new List<DuckManager>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("duck"))
        {
            var duck = other.GetComponentInParent<DuckManager>();
            // The Contains check stops a re-entering duck, or one with several tagged colliders,
            // from counting twice. With the default of 3, the third distinct duck closes the gate.
            if (duck && !ducksInTurnstile.Contains(duck))
            {
                ducksInTurnstile.Add(duck);
                duck.NoAction = true;
                if (ducksInTurnstile.Count >= NumDucksToCloseGate)
                {
                    TurnStile.Close();
                }
            }
        }
    }

    /// <summary>
    /// Returns true if the duck has entered since the last ResetCounter, and false before Awake has
    /// built the list.
    /// </summary>
    public bool DuckIsOut(DuckManager duck) => ducksInTurnstile != null && ducksInTurnstile.Contains(duck);
    public void ResetCounter()
    {
        ducksInTurnstile.Clear();
    }
}
