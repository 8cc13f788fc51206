/// <summary>
/// A callback signature with no parameters and no result, named for a turnstile opening.
/// </summary>
public delegate void OnTurnstileOpenEvent();
