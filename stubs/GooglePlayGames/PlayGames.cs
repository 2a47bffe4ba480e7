// Stand-in for Google Play Games (GooglePlayGames, .BasicApi, .BasicApi.SavedGame): a sign-in service,
// not rebuilt. Activate() makes the platform Social.Active; Authenticate signs in a local player
// ("Player", with a blank 96 x 96 image) at once; SignOut signs out. Saved games are kept in memory
// for as long as the platform lives (callbacks are called at once, Success when signed in);
// achievements are printed; the leaderboard and achievement screens only print.
// Everything printed goes through Debug.Log with the prefix "[PlayGames]".
// Only the members that src/ (GPGSMng.cs) uses.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        // Plain static fields, the instance made on first use (the host resets statics between tests).
        private static PlayGamesPlatform instance;
        private static bool debugLogEnabled;

        private PlayGamesClientConfiguration configuration;
        private PlayGamesLocalUser user;
        private SavedGameClient savedGameClient;

        private PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            this.configuration = configuration;
            user = new PlayGamesLocalUser(this);
            savedGameClient = new SavedGameClient(this);
        }

        /// <summary>
        /// This flag is only stored: nothing here reads it, and the "[PlayGames]" lines print
        /// whether it is set or not, unlike the real plugin, whose own debug logging follows it.
        /// </summary>
        public static bool DebugLogEnabled
        {
            get { return debugLogEnabled; }
            set { debugLogEnabled = value; }
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (instance == null)
                {
                    InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
                }
                return instance;
            }
        }

        // As in the real plugin, only the first call counts.
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance != null)
            {
                Debug.Log("[PlayGames] already initialized; ignoring this call");
                return;
            }
            instance = new PlayGamesPlatform(configuration);
            Debug.Log("[PlayGames] initialized (saved games " + (configuration.EnableSavedGames ? "on" : "off") + ")");
        }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            Debug.Log("[PlayGames] activated as Social.Active");
            return Instance;
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public ISavedGameClient SavedGame
        {
            get { return savedGameClient; }
        }

        public void Authenticate(ILocalUser localUser, Action<bool> callback)
        {
            user.SignIn();
            Debug.Log("[PlayGames] signed in as " + user.userName);
            if (callback != null)
            {
                callback(true);
            }
        }

        public void SignOut()
        {
            user.SignOut();
            Debug.Log("[PlayGames] signed out");
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!user.authenticated)
            {
                Debug.Log("[PlayGames] achievement " + achievementID + " not reported: not signed in");
                if (callback != null)
                {
                    callback(false);
                }
                return;
            }
            Debug.Log("[PlayGames] achievement " + achievementID + " progress " + progress);
            if (callback != null)
            {
                callback(true);
            }
        }

        public void ShowAchievementsUI()
        {
            Debug.Log(user.authenticated ? "[PlayGames] achievements shown" : "[PlayGames] achievements not shown: not signed in");
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log(user.authenticated ? "[PlayGames] leaderboard shown" : "[PlayGames] leaderboard not shown: not signed in");
        }
    }

    // The local player of the platform: signed out until Authenticate.
    internal class PlayGamesLocalUser : ILocalUser
    {
        private PlayGamesPlatform platform;
        private bool signedIn;
        private Texture2D picture;

        public PlayGamesLocalUser(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        public string userName
        {
            get { return signedIn ? "Player" : ""; }
        }

        public Texture2D image
        {
            get { return signedIn ? picture : null; }
        }

        public bool authenticated
        {
            get { return signedIn; }
        }

        public void Authenticate(Action<bool> callback)
        {
            platform.Authenticate(this, callback);
        }

        public void SignIn()
        {
            signedIn = true;
            if (picture == null)
            {
                picture = new Texture2D(96, 96);
            }
        }

        public void SignOut()
        {
            signedIn = false;
        }
    }

    // Saved games of the platform, kept in memory by file name.
    internal class SavedGameClient : ISavedGameClient
    {
        private PlayGamesPlatform platform;
        private Dictionary<string, SavedGameMetadata> games = new Dictionary<string, SavedGameMetadata>();

        public SavedGameClient(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        /// <summary>
        /// The data source and the conflict strategy are ignored here, since each file has a single
        /// in-memory copy, whereas the real client reads from its cache or the network and resolves
        /// conflicting copies with the given strategy.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!platform.localUser.authenticated)
            {
                Debug.Log("[PlayGames] saved game " + filename + " not opened: not signed in");
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            SavedGameMetadata game;
            if (!games.TryGetValue(filename, out game))
            {
                game = new SavedGameMetadata(filename);
                games[filename] = game;
            }
            Debug.Log("[PlayGames] saved game " + filename + " opened");
            callback(SavedGameRequestStatus.Success, game);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata,
            byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!platform.localUser.authenticated)
            {
                Debug.Log("[PlayGames] saved game " + metadata.Filename + " not written: not signed in");
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            SavedGameMetadata game = games[metadata.Filename];
            if (updateForMetadata.UpdatedDescription != null)
            {
                game.Description = updateForMetadata.UpdatedDescription;
            }
            if (updateForMetadata.UpdatedPlayedTime.HasValue)
            {
                game.TotalTimePlayed = updateForMetadata.UpdatedPlayedTime.Value;
            }
            game.Data = (byte[])updatedBinaryData.Clone();
            Debug.Log("[PlayGames] saved game " + game.Filename + " written (" + game.Data.Length + " bytes, played " + game.TotalTimePlayed + ")");
            callback(SavedGameRequestStatus.Success, game);
        }

        // A file never written reads as empty, as in the real service.
        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (!platform.localUser.authenticated)
            {
                Debug.Log("[PlayGames] saved game " + metadata.Filename + " not read: not signed in");
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            SavedGameMetadata game = games[metadata.Filename];
            Debug.Log("[PlayGames] saved game " + game.Filename + " read (" + game.Data.Length + " bytes)");
            completedCallback(SavedGameRequestStatus.Success, (byte[])game.Data.Clone());
        }
    }

    internal class SavedGameMetadata : ISavedGameMetadata
    {
        public SavedGameMetadata(string filename)
        {
            Filename = filename;
            Description = "";
            Data = new byte[0];
        }

        public string Filename { get; private set; }
        public string Description { get; set; }
        public TimeSpan TotalTimePlayed { get; set; }
        public byte[] Data { get; set; }
    }
}

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public bool EnableSavedGames { get; private set; }

        public class Builder
        {
            private bool enableSavedGames;

            public Builder EnableSavedGames()
            {
                enableSavedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                PlayGamesClientConfiguration configuration = new PlayGamesClientConfiguration();
                configuration.EnableSavedGames = enableSavedGames;
                return configuration;
            }
        }
    }

    public enum DataSource
    {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success = 1,
        AuthenticationError = -3
    }

    public enum ConflictResolutionStrategy
    {
        UseLongestPlaytime
    }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
        string Description { get; }
        TimeSpan TotalTimePlayed { get; }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata,
            byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);

        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
    }

    public struct SavedGameMetadataUpdate
    {
        public string UpdatedDescription { get; private set; }
        public TimeSpan? UpdatedPlayedTime { get; private set; }

        public class Builder
        {
            private string description;
            private TimeSpan? playedTime;

            public Builder WithUpdatedDescription(string description)
            {
                this.description = description;
                return this;
            }

            public Builder WithUpdatedPlayedTime(TimeSpan newPlayedTime)
            {
                playedTime = newPlayedTime;
                return this;
            }

            public SavedGameMetadataUpdate Build()
            {
                SavedGameMetadataUpdate update = new SavedGameMetadataUpdate();
                update.UpdatedDescription = description;
                update.UpdatedPlayedTime = playedTime;
                return update;
            }
        }
    }
}
