// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): there is no
// sign-in service here, so nobody is signed in: authentication and score reports answer false at once.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get
            {
                if (active == null)
                {
                    active = new LocalSocialPlatform();
                }
                return active;
            }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }

    // A player who never gets signed in.
    public class UnsignedLocalUser : ILocalUser
    {
        public bool authenticated { get { return false; } }

        public void Authenticate(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }

    // The platform in use before any other is activated.
    public class LocalSocialPlatform : ISocialPlatform
    {
        private ILocalUser user = new UnsignedLocalUser();

        public ILocalUser localUser { get { return user; } }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null)
            {
                callback(localUser.authenticated);
            }
        }
    }
}
