/*
 * Wraps Google Play Games sign-in through Unity's Social API. Initialize configures the Play Games
 * platform with saved games enabled and activates it. Authenticate signs in the local user and
 * gives up after a timeout. The timeout runs on an RSG PromiseTimer that is created in Awake and
 * advanced every frame in Update. Authenticate therefore needs a SocialManager that has already
 * awoken and is updating. The remaining methods report whether the user is logged in and log the
 * user's details to the debug overlay.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using RSG;

namespace Wellador {
    public class SocialManager : MonoBehaviour {
        /// <summary>
        /// The timer is static and shared by every instance, so each Awake replaces it.
        /// </summary>
        static PromiseTimer _timer = null;

        void Awake() {
            _timer = new PromiseTimer();
        }

        void Update() {
            if (_timer == null) {
                return;
            }

            // Time.deltaTime is scaled by Time.timeScale. The timeout therefore counts scaled
            // seconds and does not advance while timeScale is 0.
            _timer.Update( Time.deltaTime );
        }

        public static void Initialize() {
            var config = new PlayGamesClientConfiguration.Builder()
                .EnableSavedGames()
            .Build();

            // The configuration is installed before Activate makes Play Games the active Social
            // platform.
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = false;
            PlayGamesPlatform.Activate();
        }

        public static void Logout() {
            PlayGamesPlatform.Instance.SignOut();
        }

        public static void Authenticate(UnityEngine.Events.UnityAction<bool> toCallOnDone = null) {
            DebugOverlay.Log("SocialManager: Initializing Social Manager.");

            // With no local user, the callback gets false at once and no authentication is
            // attempted.
            if (Social.localUser == null) {
                if (toCallOnDone != null) {
                    toCallOnDone(false);
                }

                return;
            }

            // One flag per call, so an earlier attempt's timeout sees only its own call.
            bool isAuthenticateCallReturned = false;
            Social.localUser.Authenticate( (bool result) => {
                bool hasTimedOut = isAuthenticateCallReturned;
                isAuthenticateCallReturned = true;
                // A result that arrives after the timeout still gets logged. On success it still
                // sets hasLoggedInSocialBefore; only the callback is suppressed.
                if (result) {
                    ChefWars.Player player = ChefWars.Game.GetComponent<ChefWars.Player>();
                    if (player != null) {
                        // The flag is changed only in memory and is not saved here.
                        player.gameOptions.hasLoggedInSocialBefore = true;
                    }

                    DebugOverlay.Log("SocialManager: Authentication Status: " + result);
                } else {
                    DebugOverlay.Log("SocialManager: Authentication Failed!");
                }

                // A result after the timeout is not reported: toCallOnDone already had false.
                if (toCallOnDone != null && !hasTimedOut) {
                    toCallOnDone ( result );
                }
            } );

            // Gives up after 10 seconds.
            _timer.WaitFor(10).Then( () => {
                // If the authentication result has already arrived, the timeout does nothing.
                if (isAuthenticateCallReturned) {
                    return;
                }

                isAuthenticateCallReturned = true;

                DebugOverlay.Log("SocialManager: Authentication timed out!");
                if (toCallOnDone != null) {
                    toCallOnDone(false);
                }
            } );
        }

        /// <summary>
        /// Returns true only when a local user exists and is authenticated.
        /// </summary>
        public static bool IsLoggedIn() {
            if ( Social.localUser == null ) { return false; }
            if ( !Social.localUser.authenticated ) { return false; }
            return true;
        }

        /// <summary>
        /// Logs an error and stops at the first missing step: no local user, then no
        /// authentication.
        /// </summary>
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
