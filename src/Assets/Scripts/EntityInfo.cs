using System;
using UnityEngine;

namespace SplashRoyale
{
    /// <summary>
    /// One entity of a card pattern
    /// </summary>
    [Serializable]
    public class EntityInfo
    {
        public Entity entityPrefab;
        public Vector3 spawnPosition;
    }
}
