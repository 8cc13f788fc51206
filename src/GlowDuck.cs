/*
 * Swaps the child mesh's material to GlowMat when the environment turns to night and back to
 * NormalMat at day. IsNight remembers the current state so each swap happens once.
 */
using Enviro;
using UnityEngine;

public class GlowDuck : MonoBehaviour
{
    public Material NormalMat;
    public Material GlowMat;
    public bool IsNight;

    MeshRenderer duckMesh;

    void Start()
    {
        duckMesh = GetComponentInChildren<MeshRenderer>();
    }

    void Update()
    {

        if (IsNight && !EnviroManager.instance.isNight)
        {
            duckMesh.material = NormalMat;
            IsNight = false;
        }
        else if (!IsNight && EnviroManager.instance.isNight)
        {
            duckMesh.material = GlowMat;
            IsNight = true;
        }
   
    }
}
