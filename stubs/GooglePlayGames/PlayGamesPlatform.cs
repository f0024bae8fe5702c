// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): no sign-in service;
// the platform can be configured and activated as Unity's Social.Active, and nobody is signed in.
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public bool SavedGamesEnabled { get; private set; }

        public class Builder
        {
            private bool savedGames;

            public Builder EnableSavedGames()
            {
                savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { SavedGamesEnabled = savedGames };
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

        public PlayGamesClientConfiguration Configuration { get; private set; }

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

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Instance.Configuration = configuration;
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }
    }
}
