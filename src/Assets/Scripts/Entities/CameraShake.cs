using UnityEngine;

namespace SplashRoyale
{
    /// <summary>
    /// Shakes the camera it is on for a short time when shaketrue is set (a unit died)
    /// </summary>
    public class CameraShake : MonoBehaviour
    {
        public bool shaketrue;
        public float shakeDuration = 0.2f;
        public float shakeAmount = 0.1f;

        float timeLeft;
        Vector3 offset;

        void LateUpdate()
        {
            transform.position -= offset;
            offset = Vector3.zero;

            if (!shaketrue)
                return;

            if (timeLeft <= 0)
            {
                timeLeft = shakeDuration;
            }
            timeLeft -= Time.deltaTime;
            if (timeLeft > 0)
            {
                offset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * shakeAmount;
                transform.position += offset;
            }
            else
            {
                timeLeft = 0;
                shaketrue = false;
            }
        }
    }
}
