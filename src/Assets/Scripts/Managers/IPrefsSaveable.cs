/// <summary>
/// Implemented by objects that load and store their own preferences through these two calls.
/// </summary>
public interface IPrefsSaveable {
    void LoadPrefs();
    void SavePrefs();
}
