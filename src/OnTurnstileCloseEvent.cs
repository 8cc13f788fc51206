/// <summary>
/// A callback signature with no parameters and no result, named for a turnstile closing.
/// </summary>
public delegate void OnTurnstileCloseEvent();
