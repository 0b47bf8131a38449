/// <summary>
/// Objects that load from an ES2Reader and save to an ES2Writer.
/// </summary>
public interface ISaveable {
    void Load(ES2Reader reader);
    void Save(ES2Writer writer);
}
