/// <summary>
/// Resource kinds. None and Undefined equal Nothing, and Everything marks a storage that takes any
/// resource.
/// </summary>
public enum ResourceType
{
    Nothing,
    Food,
    Wood,
    Stone,
    Everything,

    None = Nothing,
    Undefined = Nothing
}
