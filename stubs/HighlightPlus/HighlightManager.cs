// Stand-in for the Highlight Plus outline asset's HighlightManager: which object is outlined; nothing is drawn.
using UnityEngine;

namespace HighlightPlus
{
    public class HighlightManager : MonoBehaviour
    {
        public bool ScanForTarget;

        public Transform OutlinedTarget { get; private set; } // host-side: the object outlined now, or null

        public void ChangeOutLineColor(bool useOutlineColor) { }
        public void SwitchesCollider(Transform target) => OutlinedTarget = target;
    }
}
