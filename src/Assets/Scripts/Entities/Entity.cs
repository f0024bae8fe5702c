/*
 * Base for what a card places on the arena, holding a team, a level and an instance id, with
 * virtual hooks for setting the level, dying (destroys the object) and game end (stops any
 * NavMeshAgent).
 */
using UnityEngine;
using UnityEngine.AI;

namespace SplashRoyale
{
    /// <summary>
    /// Anything a card puts on the arena (units, spells)
    /// </summary>
    public class Entity : MonoBehaviour
    {
        public GameConstants.ENTITY_TEAM Team;

        public int Level { get; private set; } = 1;
        public int InstanceId { get; set; }

        public virtual void SetLevel(int level)
        {
            Level = level;
        }

        public virtual void Die()
        {
            Destroy(gameObject);
        }

        public virtual void OnEndGame(GameConstants.ENTITY_TEAM winner)
        {
            NavMeshAgent agent = GetComponent<NavMeshAgent>();
            if (agent != null)
            {
                agent.isStopped = true;
            }
        }
    }
}
