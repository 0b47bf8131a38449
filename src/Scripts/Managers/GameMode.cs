// The start menu sends (int)GameOverType and GameplayManager reads it back as a GameMode,
// so both enums share their numbers. 1 (the debug start) is the classic fixed-days game.
public enum GameMode {
    FixedDays = 1,
    Infinite = 2,
    Zen = 3
}

public enum GameOverType {
    Classic = (int)GameMode.FixedDays,
    Infinite = (int)GameMode.Infinite,
    Peaceful = (int)GameMode.Zen
}
