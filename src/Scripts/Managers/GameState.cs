/// <summary>
/// Game phases; MainMenu, being 0, is the default value.
/// </summary>
public enum GameState {
    MainMenu,
    GameStarted,
    GameEnded
}
