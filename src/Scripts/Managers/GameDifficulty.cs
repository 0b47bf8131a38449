/// <summary>
/// Three difficulty levels; Easy, being 0, is the default value.
/// </summary>
public enum GameDifficulty {
    Easy,
    Normal,
    Hard
}
