/*
 * Turns this object's transform into a rectangular play area on the XZ plane and exposes its four
 * world-space borders through a single static instance. Awake must run before any spawn request,
 * because GetSpawnPosition clamps a requested point against those borders. The allowed depth from
 * the bottom edge depends on the card type, so placement is restricted to part of the area.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SplashRoyale
{
    class Grid : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Grid to wake; later ones only log an error.
        /// </summary>
        static public Grid Instance;
        public Vector2 GridPointsCount;

        public bool DisplayGrid; // For debug purpose
        [Range(0.0f, 1.0f)]
        public float DropZoneSize; // 1 = Whole Grid, 0.5 = Half grid, 0 = none
        public RectTransform BlockedZone;

        public float Height { get; private set; }
        public float Width { get; private set; }

        public float ZBottomBorder { get; private set; }
        public float ZTopBorder { get; private set; }
        public float XLeftBorder { get; private set; }
        public float XRightBorder { get; private set; }

        void Awake()
        {
            // A duplicate Grid leaves its own size and border properties at zero.
            if (Instance == null)
            {
                Instance = this;
                // Both sizes are the local scale times 10, and the borders sit half a size on each
                // side of the position. Example: scale z 3 at z 0 gives Height 30 and borders -15
                // and 15.
                Height = transform.localScale.z * 10;
                Width = transform.localScale.x * 10;

                ZBottomBorder = transform.position.z - Height * 0.5f;
                ZTopBorder = transform.position.z + Height * 0.5f;
                XLeftBorder = transform.position.x - Width * 0.5f;
                XRightBorder = transform.position.x + Width * 0.5f;
            }
            else
            {
                Debug.LogError("Only one Grid script is accepted.");
            }
        }

        void Update()
        {
        }

        public Vector3 GetSpawnPosition(CardInfo info, Vector3 position)
        {
            float zMax = ZTopBorder;
                // Spells may land up to the top border; units get half their spawn fraction and
                // buildings the full fraction, measured from the bottom.
                if (info.Type != GameConstants.CARD_TYPE.SPELL)
                {
                    float spawnZoneSize = (info.Type == GameConstants.CARD_TYPE.UNIT) ? GameConstants.UNIT_SPAWN_ZONE_SIZE / 2f : GameConstants.BUILDING_SPAWN_ZONE_SIZE;
                    // Example: Height 30, bottom -15, fraction 0.5 gives zMax 0.
                    zMax = ZBottomBorder + Height * spawnZoneSize;
                }

            // X is clamped to the full width for every card type.
            position.x = Mathf.Clamp(position.x, XLeftBorder, XRightBorder);
            position.z = Mathf.Clamp(position.z, ZBottomBorder, zMax);

            return position;
        }
    }
}
