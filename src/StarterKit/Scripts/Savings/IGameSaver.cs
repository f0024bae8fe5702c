using System;

/// <summary>
/// A place where snapshots are saved and loaded from
/// </summary>
public interface IGameSaver
{
    bool Initialized { get; }
    bool Initializing { get; }
    bool ContainSave { get; }
    DateTime LastSaveTime { get; }

    void Initialize(string saveName);
    void Load(GameSnapshotBase loadTarget, IGameSaverOnLoad callback);
    void Save(GameSnapshotBase save, IGameSaverOnSave callback);
}
