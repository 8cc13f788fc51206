// Stand-in for the Suimono water asset: the buoyancy strength of a floating point and the camera's underwater check.
using UnityEngine;

namespace Suimono.Core
{
    public class fx_buoyancy : MonoBehaviour
    {
        public float buoyancyStrength = 1f;
    }

    public class Suimono_UnderwaterFog : MonoBehaviour
    {
        public float waterSurfaceHeight = 0f;
        public bool IsUnderWater => transform.position.y < waterSurfaceHeight;
    }
}
