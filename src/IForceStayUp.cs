/// <summary>
/// Contract for objects that expose a ForceStayUp flag, both readable and settable.
/// </summary>
public interface IForceStayUp
{
    bool ForceStayUp { get; set; }
}
