/*
 * Base entity for spells; Summon does nothing unless a subclass overrides it.
 */
using UnityEngine;

namespace SplashRoyale
{
    public class Spell : Entity
    {
        public virtual void Summon(Vector3 pos)
        {

        }
    }
}
