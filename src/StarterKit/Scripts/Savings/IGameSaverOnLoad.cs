/// <summary>
/// Called when a load ends, with whether it worked and a snapshot.
/// </summary>
public delegate void IGameSaverOnLoad(bool success, GameSnapshotBase snapshot);
