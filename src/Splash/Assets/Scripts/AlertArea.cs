using System.Collections.Generic;
using UnityEngine;

namespace SplashRoyale
{
    /// <summary>
    /// The zone before a team's area (trigger collider): tells when enemy units enter and leave it, shows its alert while unitNumber > 0
    /// </summary>
    public class AlertArea : MonoBehaviour
    {
        public delegate void AlertAreaEventHandler(GameConstants.ENTITY_TEAM areaTeam, Entity entity);
        public event AlertAreaEventHandler OnAlertAreaEnterEvent;
        public event AlertAreaEventHandler OnAlertAreaExitEvent;

        [Tooltip("Team owning the area")]
        public GameConstants.ENTITY_TEAM Team;
        public GameObject alert;
        public int unitNumber;

        List<Unit> units = new List<Unit>();

        void Update()
        {
            if (alert != null)
            {
                alert.SetActive(unitNumber > 0);
            }
        }

        public void removeUnit(Unit unit)
        {
            units.Remove(unit);
        }

        void OnTriggerEnter(Collider other)
        {
            Unit unit = other.GetComponent<Unit>();
            if (unit == null || unit.isDied || unit.Team == Team || units.Contains(unit))
                return;

            units.RemoveAll(u => u == null);
            units.Add(unit);
            if (OnAlertAreaEnterEvent != null)
            {
                OnAlertAreaEnterEvent(Team, unit);
            }
        }

        void OnTriggerExit(Collider other)
        {
            Unit unit = other.GetComponent<Unit>();
            // A dead unit is counted out by its own OnDestroy
            if (unit == null || !units.Remove(unit) || unit.isDied)
                return;

            if (OnAlertAreaExitEvent != null)
            {
                OnAlertAreaExitEvent(Team, unit);
            }
        }
    }
}
