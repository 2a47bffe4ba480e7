// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms), part of the
// Google Play Games stand-in: Social forwards to Social.Active, which PlayGamesPlatform.Activate() sets.
// Until then Social.Active is null, as no other platform is made here.
// Only the members that src/ (GPGSMng.cs) uses.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        // Plain static field (the host resets it between tests).
        private static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get { return active; }
            set { active = value; }
        }

        public static ILocalUser localUser
        {
            get { return Active.localUser; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        public static void ShowAchievementsUI()
        {
            Active.ShowAchievementsUI();
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void Authenticate(ILocalUser user, Action<bool> callback);

        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        void ShowAchievementsUI();

        void ShowLeaderboardUI();
    }

    public interface ILocalUser
    {
        string userName { get; }

        Texture2D image { get; }

        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}
