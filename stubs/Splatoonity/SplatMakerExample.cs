// Stand-in for Splatoonity's SplatMakerExample: Splash paints a disc (radius 0.5 * scale world units)
// of a colour index on the SplatManager's grid. The disc makes the rotation irrelevant. The colour is
// the game's own enum (SplashRoyale.GameConstants.SplashColor), taken as System.Enum.
using System;
using UnityEngine;

public class SplatMakerExample : MonoBehaviour
{
    public static void Splash(Vector3 worldPos, float rotation, float scale, Enum color)
    {
        if (SplatManager.Instance != null)
        {
            SplatManager.Instance.Paint(worldPos, 0.5f * scale, Convert.ToInt32(color));
        }
    }
}
