using SimpleJSON;

/// <summary>
/// The game's saved state; each game writes its own snapshot class
/// </summary>
public abstract class GameSnapshotBase
{
    public abstract JSONClass SerializeToJson();

    public abstract void DeserializeFromJson(JSONClass serialized);

    public abstract void ClearSnapshot();
}
