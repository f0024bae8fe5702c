/// <summary>
/// A scene object that writes its data into the game snapshot and reads it back
/// </summary>
public interface IGameSaveDataHolder
{
    void Save(GameSnapshotBase snapshot);
    void Load(GameSnapshotBase snapshot);
}
