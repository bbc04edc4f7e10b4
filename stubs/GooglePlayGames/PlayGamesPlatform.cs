// Stands in for Google Play Games' PlayGamesPlatform: sign-in and saved games, on this machine.
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private static PlayGamesPlatform _instance;

        private PlayGamesLocalUser _localUser;
        private SavedGameClient _savedGame;

        private PlayGamesPlatform()
        {
            _localUser = new PlayGamesLocalUser();
            _savedGame = new SavedGameClient(_localUser);
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                InitializeInstance(null);
                return _instance;
            }
        }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        public ISavedGameClient SavedGame
        {
            get { return _savedGame; }
        }

        // An instance that is already there is kept, with its player and its saved games.
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (_instance == null)
            {
                _instance = new PlayGamesPlatform();
            }
        }

        // Makes this the platform that UnityEngine.Social hands on to.
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        // For tests: forgets the player's sign-in and every saved game.
        public static void Reset()
        {
            _instance = null;
        }

        public bool IsAuthenticated()
        {
            return _localUser.authenticated;
        }

        public void SignOut()
        {
            _localUser.authenticated = false;
        }
    }
}
