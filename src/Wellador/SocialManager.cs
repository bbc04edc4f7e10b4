using UnityEngine;
using UnityEngine.SocialPlatforms;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using RSG;

namespace Wellador {
    /// <summary>
    /// Wraps Google Play Games sign-in; a shared promise timer bounds how long authentication is
    /// awaited.
    /// </summary>
    public class SocialManager : MonoBehaviour {
        static PromiseTimer _timer = null;
        static bool _isAuthenticateCallReturned;

        void Awake() {
            _timer = new PromiseTimer();
        }

        void Update() {
            if (_timer == null) {
                return;
            }

            // The timer only advances when ticked here, so timeouts need this component in a
            // running scene.
            _timer.Update( Time.deltaTime );
        }

        public static void Initialize() {
            var config = new PlayGamesClientConfiguration.Builder()
                .EnableSavedGames()
            .Build();

            // Must run before Authenticate so the Play Games platform is the active Social
            // provider.
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = false;
            PlayGamesPlatform.Activate();
        }

        public static void Logout() {
            PlayGamesPlatform.Instance.SignOut();
        }

        public static void Authenticate(UnityEngine.Events.UnityAction<bool> toCallOnDone = null) {
            DebugOverlay.Log("SocialManager: Initializing Social Manager.");

            if (Social.localUser == null) {
                if (toCallOnDone != null) {
                    toCallOnDone(false);
                }

                return;
            }

            // Reset per call, since the flag is static and shared by all attempts.
            _isAuthenticateCallReturned = false;
            Social.localUser.Authenticate( (bool result) => {
                _isAuthenticateCallReturned = true;
                if (result) {
                    ChefWars.Player player = ChefWars.Game.GetComponent<ChefWars.Player>();
                    if (player != null) {
                        player.gameOptions.hasLoggedInSocialBefore = true;
                    }

                    DebugOverlay.Log("SocialManager: Authentication Status: " + result);
                } else {
                    DebugOverlay.Log("SocialManager: Authentication Failed!");
                }

                if (toCallOnDone != null) {
                    toCallOnDone ( result );
                }
            } );

            // Gives up after 10 seconds. If the real result arrives later, toCallOnDone is called
            // a second time, first with false and then with the result.
            _timer.WaitFor(10).Then( () => {
                // A second Authenticate within the window resets the flag, so an earlier timeout
                // may see the later call's state.
                if (_isAuthenticateCallReturned) {
                    return;
                }

                DebugOverlay.Log("SocialManager: Authentication timed out!");
                if (toCallOnDone != null) {
                    toCallOnDone(false);
                }
            } );
        }

        public static bool IsLoggedIn() {
            if ( Social.localUser == null ) { return false; }
            if ( !Social.localUser.authenticated ) { return false; }
            return true;
        }

        public static void VerifyLoggedUser() {
            if ( Social.localUser == null ) {
                DebugOverlay.LogError("SocialManager: There is no localUser yet!", true);
                return;
            }

            if ( !Social.localUser.authenticated ) {
                DebugOverlay.LogError("SocialManager: User is not yet authenticated.", true);
                return;
            }

            string debugTxt = "Username: " + Social.localUser.userName + "\n" +
                              "User ID: " + Social.localUser.id + "\n" +
                              "IsUnderage: " + Social.localUser.underage;

            DebugOverlay.Log(debugTxt);
            DebugOverlay.Log("SocialManager: Active platform: " + Social.Active);
        }
    }
}
