/// <summary>
/// Profession kinds; only Nothing, the default value 0, is defined.
/// </summary>
public enum ProfessionType
{
    Nothing
}
