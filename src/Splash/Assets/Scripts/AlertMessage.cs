using UnityEngine;
using UnityEngine.UI;

namespace SplashRoyale
{
    /// <summary>
    /// A short message shown over the game for a while
    /// </summary>
    public class AlertMessage : MonoBehaviour
    {
        public Text messageText;
        public float duration = 1.5f;

        float hideTime;

        public void Show(string message)
        {
            messageText.text = message;
            hideTime = Time.time + duration;
            gameObject.SetActive(true);
        }

        void Update()
        {
            if (Time.time >= hideTime)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
