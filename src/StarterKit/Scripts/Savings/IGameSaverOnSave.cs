/// <summary>
/// Called when a save ends, telling whether it worked.
/// </summary>
public delegate void IGameSaverOnSave(bool success);
