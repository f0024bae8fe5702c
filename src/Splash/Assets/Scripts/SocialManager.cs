/*
 * Signs the local user in and reports scores to one leaderboard through Unity's Social API.
 * Initializing stays true from Initialize until the authentication callback runs.
 */
using UnityEngine;

namespace SplashRoyale
{
    /// <summary>
    /// Sign-in and leaderboard through Unity's Social API
    /// </summary>
    public class SocialManager : MonoBehaviour
    {
        public static SocialManager Instance;

        /// <summary>
        /// Default leaderboard id, which can be changed in the Inspector.
        /// </summary>
        [SerializeField] string leaderboardId = "victories";

        public bool Initializing { get; private set; }

        void Awake()
        {
            Instance = this;
        }

        public void Initialize()
        {
            Initializing = true;
            Social.localUser.Authenticate((bool success) =>
            {
                Debug.Log(LogHeader + "Authentication " + (success ? "succeeded" : "failed"));
                Initializing = false;
            });
        }

        public void ReportPlayerScore(int score)
        {
            // A score sent before sign-in completes is dropped, not queued.
            if (!Social.localUser.authenticated)
                return;

            Social.ReportScore(score, leaderboardId, (bool success) =>
            {
                Debug.Log(LogHeader + "Score " + score + " reported: " + success);
            });
        }

        private string LogHeader { get { return "[<color=#cc00ff>" + GetType().Name + "</color>] "; } }
    }
}
