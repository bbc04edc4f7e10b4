// Stands in for Google Play Games' local user: one player on this machine, signed in on asking.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    internal class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; set; }

        public string userName
        {
            get { return "Player"; }
        }

        public string id
        {
            get { return "local"; }
        }

        public bool underage
        {
            get { return false; }
        }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            callback(true);
        }
    }
}
