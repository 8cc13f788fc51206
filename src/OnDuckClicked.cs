/// <summary>
/// A callback signature with no parameters and no result, named for a duck click.
/// </summary>
public delegate void OnDuckClicked();
