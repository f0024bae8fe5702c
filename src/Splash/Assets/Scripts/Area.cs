using UnityEngine;

namespace SplashRoyale
{
    /// <summary>
    /// The end zone of a team (trigger collider): an enemy unit entering it wins the game
    /// </summary>
    public class Area : MonoBehaviour
    {
        public delegate void AreaEnterEventHandler(GameConstants.ENTITY_TEAM areaTeam, Entity entity);
        public event AreaEnterEventHandler OnAreaEnterEvent;

        [Tooltip("Team owning the area")]
        public GameConstants.ENTITY_TEAM Team;

        void OnTriggerEnter(Collider other)
        {
            Unit unit = other.GetComponent<Unit>();
            if (unit == null || unit.isDied || unit.Team == Team)
                return;

            if (OnAreaEnterEvent != null)
            {
                OnAreaEnterEvent(Team, unit);
            }
        }
    }
}
