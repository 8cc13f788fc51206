/*
 * Declares the shared option enums, per-pass glow settings, a renderer paired with its submesh
 * count, and delegate signatures for highlight events.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
namespace HighlightPlus
{
    /// <summary>
    /// Serializable lets Unity save instances inside serialized objects, such as arrays of glow
    /// passes.
    /// </summary>
    [System.Serializable]
    public struct GlowPassData
    {
        public float offset;
        public float alpha;
        public Color color;
    }

    public struct MeshData
    {
        public Renderer renderer;
        public int subMeshCount;
    }

    /// <summary>
    /// Numbers are explicit and Medium is 3, so they do not follow quality order; renumbering would
    /// change values already stored as integers.
    /// </summary>
    public enum QualityLevel
    {
        Fastest = 0,
        High = 1,
        Highest = 2,
        Medium = 3
    }
    public enum RayCastSource
    {
        MousePosition = 0,
        CameraDirection = 1
    }
    public enum SeeThroughMode
    {
        WhenHighlighted = 0,
        AlwaysWhenOccluded = 1,
        Never = 2
    }
    public enum TargetOptions
    {
        Children = 0,
        OnlyThisObject = 1,
        RootToChildren = 2,
        LayerInScene = 3,
        LayerInChildren = 4,
        Scripting = 5,
    }
    public enum Visibility
    {
        Normal = 0,
        AlwaysOnTop = 1,
        OnlyWhenOccluded = 2
    }
    public enum TriggerMode
    {
        ColliderEventsOnlyOnThisObject = 0,
        RaycastOnThisObjectAndChildren = 1,
        Volume = 2        
    }

    public enum NormalsOption
    {
        Smooth = 0,
        PreserveOriginal = 1,
        Reorient = 2
    }

    public delegate void OnObjectHighlightEndEvent(GameObject obj);
    public delegate bool OnObjectHighlightStartEvent(GameObject obj);
    /// <summary>
    /// Parameters are passed by ref, so a handler can overwrite the center, rotation and scale that
    /// the caller then reads.
    /// </summary>
    public delegate void OnTargetAnimatesEvent(ref Vector3 center, ref Quaternion rotation, ref Vector3 scale, float t);
    public delegate bool OnRendererHighlightEvent(Renderer renderer);
}
