/// <summary>
/// Camera views; TopDown is an alias with the same value as TopDownView.
/// </summary>
public enum GameViewType {
    TopDownView,
    FirstPersonView,

    TopDown = TopDownView
}
