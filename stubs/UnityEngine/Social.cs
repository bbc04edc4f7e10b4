// Stand-in for the engine's social platform (a local one by default), and the namespaces GameCenter and Networking.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms {
    public interface ILocalUser {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
        string userName { get; }
        string id { get; }
        bool underage { get; }
    }

    public interface ISocialPlatform {
        ILocalUser localUser { get; }
    }

    // Its user authenticates at once.
    public class Local : ISocialPlatform, ILocalUser {
        public ILocalUser localUser {
            get { return this; }
        }

        public bool authenticated { get; private set; }

        public string userName {
            get { return "Local User"; }
        }

        public string id {
            get { return "0"; }
        }

        public bool underage {
            get { return false; }
        }

        public void Authenticate(Action<bool> callback) {
            authenticated = true;
            callback(true);
        }
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter {
    // Not called on this platform.
    public class GameCenterPlatform {
    }
}

namespace UnityEngine.Networking {
    // Not called by the game.
    public class UnityWebRequest {
    }
}

namespace UnityEngine {
    public static class Social {
        public static ISocialPlatform Active { get; set; } = new Local();

        public static ILocalUser localUser {
            get { return Active.localUser; }
        }
    }
}
