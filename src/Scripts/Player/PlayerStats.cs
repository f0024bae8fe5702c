/*
 * Empty asset type with no data or behaviour of its own.
 */
using UnityEngine;

namespace SplashRoyale
{
    class PlayerStats : ScriptableObject
    {
        
    }
}
