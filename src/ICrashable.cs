/// <summary>
/// Contract for objects that react when OnCrash is called on them.
/// </summary>
public interface ICrashable
{
    void OnCrash();
}
