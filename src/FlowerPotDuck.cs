/*
 * GrowUp swaps the first-stage object for the second, enables the flower trigger and marks the pot
 * grown; later calls do nothing.
 */
using UnityEngine;

public class FlowerPotDuck : MonoBehaviour
{
    public GameObject FirstStage;
    public GameObject SecondStage;
    public GameObject FlowerTrigger;
    public bool IsGrown;

    public void GrowUp()
    {
        if (!IsGrown)
        {
            FirstStage.SetActive(false);
            SecondStage.SetActive(true);
            FlowerTrigger.SetActive(true);
            IsGrown = true;
        }
    }
}
