/*
 * Lazily parses a JSON text asset bundled in Resources once and serves typed values by key.
 */
using UnityEngine;
using SimpleJSON;

/**
 * Game settings (timers, rewards, bank products...) read from Resources/RemoteSettings.json,
 * the values shipped with the game.
 */
public static class RemoteSettingsManager
{
    private const string SETTINGS_RESOURCE = "RemoteSettings";

    /// <summary>
    /// Cached after the first successful parse for the rest of the run.
    /// </summary>
    private static JSONNode settings;

    private static JSONNode Settings
    {
        get
        {
            if (settings == null)
            {
                TextAsset asset = Resources.Load<TextAsset>(SETTINGS_RESOURCE);
                // A missing asset returns a new empty object and leaves the cache null, so the
                // next access tries to load again and logs again.
                if (asset == null)
                {
                    Debug.LogError("[<color=#cc00ff>RemoteSettingsManager</color>] Resources/" + SETTINGS_RESOURCE + " not found");
                    return new JSONClass();
                }
                settings = JSON.Parse(asset.text);
            }
            return settings;
        }
    }

    public static int GetInt(string key)
    {
        return Settings[key].AsInt;
    }

    public static float GetFloat(string key)
    {
        return Settings[key].AsFloat;
    }

    public static bool GetBool(string key)
    {
        return Settings[key].AsBool;
    }

    public static JSONNode GetJSON(string key)
    {
        return Settings[key];
    }
}
