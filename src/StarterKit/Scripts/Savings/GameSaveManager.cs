/*
 * Moves game state between a saver and every IGameSaveDataHolder in the scene. Initialize must run
 * first, because it stores the snapshot type and sets up a PlayerPrefs-based saver; until it has,
 * Save does nothing and Load reports failure. Save builds a fresh snapshot and lets each holder
 * write into it. Load asks the saver to fill a target and, on success, lets each holder read it
 * before the callback runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saves what every IGameSaveDataHolder of the scene writes into a snapshot, and hands them a loaded one
/// </summary>
public class GameSaveManager : MonoBehaviour
{
    public static GameSaveManager Instance { get; private set; }

    private IGameSaver saver;
    private Type snapshotType;
    private List<IGameSaveDataHolder> dataHolders = new List<IGameSaveDataHolder>();

    public bool Initialized { get; private set; }
    public bool Initializing { get; private set; }

    private string LogHeader { get { return "[<color=#cc00ff>" + GetType().Name + "</color>] "; } }

    void Awake()
    {
        Instance = this;
    }

    public void Initialize(string targetFileName, Type snapshotType)
    {
        // Repeated calls are ignored, so the first file name and snapshot type stay in use.
        if (Initialized || Initializing)
            return;

        Initializing = true;
        this.snapshotType = snapshotType;
        saver = new UnityPlayerPrefGameSaver();
        saver.Initialize(targetFileName);
        Debug.Log(LogHeader + " Initialized, save found: " + saver.ContainSave);
        Initializing = false;
        Initialized = true;
    }

    public bool ContainSave()
    {
        return Initialized && saver.ContainSave;
    }

    public void Load(GameSnapshotBase target, Action<bool> callback)
    {
        if (!Initialized)
        {
            if (callback != null)
                callback(false);
            return;
        }

        saver.Load(target, (success, snapshot) =>
        {
            if (success)
            {
                foreach (IGameSaveDataHolder holder in GetDataHolders())
                {
                    holder.Load(snapshot);
                }
            }
            Debug.Log(LogHeader + " Save loaded: " + success);
            if (callback != null)
                callback(success);
        });
    }

    public void Save()
    {
        if (!Initialized)
            return;

        // The snapshot type needs a public parameterless constructor and must derive from
        // GameSnapshotBase, or this line throws.
        GameSnapshotBase snapshot = (GameSnapshotBase)Activator.CreateInstance(snapshotType);
        foreach (IGameSaveDataHolder holder in GetDataHolders())
        {
            holder.Save(snapshot);
        }
        saver.Save(snapshot, null);
    }

    // The holders of the scene; those found once are kept, so that a holder hidden with its menu is still saved
    private List<IGameSaveDataHolder> GetDataHolders()
    {
        // Unity's null check treats a destroyed holder as null, so such holders are dropped before
        // new ones are looked for.
        dataHolders.RemoveAll(holder => (holder as MonoBehaviour) == null);
        foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
        {
            IGameSaveDataHolder holder = behaviour as IGameSaveDataHolder;
            if (holder != null && !dataHolders.Contains(holder))
            {
                dataHolders.Add(holder);
            }
        }
        // The caller iterates over a copy, so a nested call that refreshes dataHolders cannot
        // break its loop.
        return new List<IGameSaveDataHolder>(dataHolders);
    }
}
