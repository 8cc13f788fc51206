// Stand-in for the Highlight Plus outline asset's HighlightManager: which object is outlined and in which colour.
using UnityEngine;

namespace HighlightPlus
{
    public class HighlightManager : MonoBehaviour
    {
        public bool ScanForTarget;
        public Color outlineColor = Color.white;
        public Color alternateOutlineColor = Color.red;
        bool usesOutlineColor = true;

        public Transform OutlinedTarget { get; private set; } // host-side: the object outlined now, or null
        public Color CurrentColor => usesOutlineColor ? outlineColor : alternateOutlineColor; // host-side

        public void ChangeOutLineColor(bool useOutlineColor) => usesOutlineColor = useOutlineColor;
        public void SwitchesCollider(Transform target) => OutlinedTarget = target;
    }
}
