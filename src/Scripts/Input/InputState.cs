/// <summary>
/// Phases of a pointer input; None, being 0, is the default value.
/// </summary>
public enum InputState
{
    None,
    Pressed,
    Dragged,
    Released
}
