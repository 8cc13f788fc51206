/*
 * Copies the main texture of a duck that enters its trigger. It uses StartTexture instead when
 * that duck has GiveTexture off or has no texture. ChangedColor then blocks further changes until
 * the coroutine clears it after TimeChange seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChameleonDuck : MonoBehaviour
{
    public MeshRenderer MeshR;
    public bool ChangedColor;
    public float TimeChange = 15;
    public Texture StartTexture;

    void Start()
    {

        // Expects the renderer on the first child of the first child; other ducks are read at the
        // same path.
        MeshR = transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>();
    }




    void OnTriggerEnter(Collider other)
    {
        if(other.GetComponent<DuckManager>())
        if (other.GetComponent<DuckManager>() && !ChangedColor)
        {
            if (other.GetComponent<DuckManager>().GiveTexture && other.transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture != null)
                MeshR.material.mainTexture = other.transform.GetChild(0).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture;
            else
                MeshR.material.mainTexture = StartTexture;
            ChangedColor = true;
                StartCoroutine(ChangeColor());
        }
    }
    public IEnumerator ChangeColor()
    {
        yield return new WaitForSeconds(TimeChange);
            ChangedColor=false;
    }
}
