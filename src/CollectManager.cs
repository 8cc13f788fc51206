/*
 * Shows the duck images already collected and keeps new ones collected across sessions by storing
 * 1 under "Duck" plus the image's index.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectManager : MonoBehaviour
{
    public List<GameObject> DuckImages;

    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < DuckImages.Count; i++)
            if (PlayerPrefs.GetInt("Duck" + i) == 1) DuckImages[i].SetActive(true);
    }

    public void CollectDuck(int numDuck)
    {
        DuckImages[numDuck].SetActive(true);
        PlayerPrefs.SetInt("Duck" + numDuck, 1);
        PlayerPrefs.Save();
    }
}
