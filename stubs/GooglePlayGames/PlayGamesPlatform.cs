// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): no sign-in service;
// the platform can be configured and activated as Unity's Social.Active, and nobody is signed in.
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames()
            {
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : LocalSocialPlatform
    {
        private static PlayGamesPlatform instance;

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayGamesPlatform();
                }
                return instance;
            }
        }

        /// <summary>
        /// The configuration is ignored here, unlike Google Play Games, which keeps it for the
        /// client it creates.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }
    }
}
