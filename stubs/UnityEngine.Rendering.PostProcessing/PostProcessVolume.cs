// Stand-in for the post-processing package's volume (UnityEngine.Rendering.PostProcessing): a Behaviour switched on and off, no effect drawn.
namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : Behaviour { }
}
