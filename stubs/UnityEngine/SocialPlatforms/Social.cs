// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms.ILocalUser), written
// for this project from the calls of the game's TallenorGcGpgsService: there is no Game Center or
// Google Play Games account here, so sign-in is refused. Every request is recorded in `requests`;
// progress and scores are answered "not sent".
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static readonly List<string> requests = new List<string>();

        private class RefusedUser : ILocalUser
        {
            public void Authenticate(Action<bool> callback)
            {
                requests.Add("Authenticate");
                if (callback != null) callback(false);
            }
        }

        public static readonly ILocalUser localUser = new RefusedUser();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            requests.Add("ReportProgress " + achievementID + " " + progress);
            if (callback != null) callback(false);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            requests.Add("ReportScore " + board + " " + score);
            if (callback != null) callback(false);
        }
    }
}
