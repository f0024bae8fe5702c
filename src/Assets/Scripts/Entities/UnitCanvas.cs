/*
 * Drives a unit's overlay. Init binds the unit, shows its level, picks the health bar sprite by
 * team and resets the spawn fill to zero. The update methods set the image fills, and LateUpdate
 * places the canvas at the unit's screen position plus the offsets.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SplashRoyale
{
    /// <summary>
    /// Health bar, level and spawn progress of a unit, kept above it on screen
    /// </summary>
    public class UnitCanvas : MonoBehaviour
    {
        public Image HealthBar;
        public Image SpawnProgress;
        public Text LevelText;

        [HideInInspector] public float offsetX;
        [HideInInspector] public float offsetY;

        Unit unit;

        public void Init(int level, GameConstants.ENTITY_TEAM team, Unit unit)
        {
            this.unit = unit;
            if (LevelText != null)
            {
                LevelText.text = level.ToString();
            }
            if (SpriteManager.Instance != null)
            {
                HealthBar.sprite = team == GameConstants.ENTITY_TEAM.BOTTOM_TEAM ? SpriteManager.Instance.HealthBar : SpriteManager.Instance.HealthBarOpponent;
            }
            SpawnProgress.enabled = true;
            UpdateSpawnProgress(0);
        }

        public void UpdateSpawnProgress(float progress)
        {
            SpawnProgress.fillAmount = progress;
        }

        public void UpdateHealthUI(float health, float maxHealth)
        {
            // The fill is health over max, clamped to 0..1, so 30 of 120 fills a quarter; a max of
            // zero or less shows an empty bar.
            HealthBar.fillAmount = maxHealth > 0 ? Mathf.Clamp01(health / maxHealth) : 0;
        }

        void LateUpdate()
        {
            if (unit == null)
                return;

            transform.position = Camera.main.WorldToScreenPoint(unit.transform.position) + new Vector3(offsetX, offsetY, 0);
        }
    }
}
