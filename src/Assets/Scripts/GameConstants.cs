/*
 * Shared enums and tunable static values for units, cards and teams, plus a lookup from splash
 * colour names to RGBA vectors. Unit reads the unit-type, attackable, auto-fire and team enums
 * together with the target-switch delay.
 */
using UnityEngine;

namespace SplashRoyale
{
    public class GameConstants : MonoBehaviour
    {
        public enum UNIT_TYPE
        {
            GROUND,
            FLYING,
            BUILDING
        }

        /// <summary>
        /// Matched against UNIT_TYPE in Unit.GetEnemiesInRange: GROUND also covers BUILDING
        /// targets, NONE finds nothing and ALL accepts every type.
        /// </summary>
        public enum UNIT_ATTACKABLE
        {
            NONE,
            GROUND,
            FLYING,
            BUILDING,
            ALL
        }

        public enum CARD_TYPE
        {
            UNIT,
            SPELL,
            BUILDING,
        }

        public enum UNIT_RANGE_TYPE
        {
            MELEE,
            RANGE
        }

        /// <summary>
        /// Only RADIAL uses the auto-fire start and end angles; NONE yields a zero direction in
        /// Unit.GetAutoFireDirection.
        /// </summary>
        public enum UNIT_AUTOFIREDIRECTION
        {
            FORWARD,
            BACK,
            RIGHT,
            LEFT,
            RADIAL,
            NONE
        }

        /// <summary>
        /// The integer values are set explicitly, so each name keeps a fixed number.
        /// </summary>
        public enum SplashColor
        {
            WHITE = 0,
            BLACK = 1,
            PURPLE = 2,
            ORANGE = 3,
            RED = 4,
            GREEN = 5,
            BLUE = 6
        }

        static private Vector4 BlackColor = new Vector4(0f, 0f, 0f, 1f);
        static private Vector4 WhiteColor = new Vector4(1f, 1f, 1f, 1f);
        static private Vector4 OrangeColor = new Vector4(1f, 0.59f, 0f, 1f);
        static private Vector4 RedColor = new Vector4(1f, 0.36862746f, 0.3019608f, 1f);
        static private Vector4 GreenColor = new Vector4(0.6039216f, 0.88235295f, 0.48235294f, 1f);
        static private Vector4 PurpleColor = new Vector4(0.61f, 0.15f, 0.69f, 1f);
        static private Vector4 BlueColor = new Vector4(0.44313726f, 0.5647059f, 0.8392157f, 1f);

        /// <summary>
        /// Returns red, green, blue and alpha components in the 0..1 range. A value outside the
        /// enum logs an error and returns all zeros, which is fully transparent black.
        /// </summary>
        public static Vector4 GetSplashColor(GameConstants.SplashColor color)
        {
            switch (color)
            {
                case GameConstants.SplashColor.BLACK:
                    return GameConstants.BlackColor;
                case GameConstants.SplashColor.WHITE:
                    return GameConstants.WhiteColor;
                case GameConstants.SplashColor.ORANGE:
                    return GameConstants.OrangeColor;
                case GameConstants.SplashColor.RED:
                    return GameConstants.RedColor;
                case GameConstants.SplashColor.GREEN:
                    return GameConstants.GreenColor;
                case GameConstants.SplashColor.BLUE:
                    return GameConstants.BlueColor;
                case GameConstants.SplashColor.PURPLE:
                    return GameConstants.PurpleColor;
                default:
                    Debug.LogError("SplashColor " + color + " doesn't exist.");
                    return new Vector4(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Unit compares against BOTTOM_TEAM and TOP_TEAM to mirror rotation, auto-fire direction,
        /// canvas offset and alert-area bookkeeping.
        /// </summary>
        public enum ENTITY_TEAM
        {
            BOTTOM_TEAM,
            TOP_TEAM,
            TO_DETERMINE
        }

        public static float MELEE_DIST = 0.5f;
        public static float RANGE_DIST = 0.9f;

        public static float RESOURCE_MAX = 10f;

        public static short HAND_SIZE = 4;
        public static short DECK_SIZE = 8;

        public static float UNIT_SPAWN_ZONE_SIZE = 0.1f;
        public static float BUILDING_SPAWN_ZONE_SIZE = 0.5f;

        /// <summary>
        /// Seconds a unit keeps chasing an out-of-range target before Unit.Move drops it.
        /// </summary>
        public static float TIME_BEFORE_CHANGING_TARGET_WHEN_OUT_OF_RANGE = 1f;
    }


}
