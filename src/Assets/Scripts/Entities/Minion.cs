using UnityEngine;

namespace SplashRoyale
{
    /// <summary>
    /// The unit of the unit prefabs: a Unit that bursts into a splat of its team colour when it dies
    /// </summary>
    public class Minion : Unit
    {
        // Broadcast by Unit.Die
        void Explode()
        {
            if (isDied)
                return;

            isDied = true;
            if (NavMeshAgent != null)
            {
                NavMeshAgent.isStopped = true;
            }
            SplatMakerExample.Splash(new Vector3(transform.position.x, 0, transform.position.z), Random.Range(0f, 360f), SplashScale, GameManager.Instance.GetPlayer(Team).SplashColor);
        }
    }
}
