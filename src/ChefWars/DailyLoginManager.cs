namespace ChefWars
{
    using System;
    using UnityEngine;
    using UnityEngine.Events;
    using Wellador;

    /// <summary>
    /// Daily Login Manager to verify if a player
    /// can show daily login or not for today,
    /// show daily login popup, and
    /// update player data accordingly.
    /// </summary>
    public class DailyLoginManager
    {
        #region Static Members

        /// <summary>
        /// True on first use, or when at least one calendar day has passed. A difference of 0 or a
        /// negative one (the clock moved back) gives false.
        /// </summary>
        public static bool CanShowDailyLogin()
        {
            var dayDifference = GetDayDifference();

            // no login date strings added yet OR
            // it is a new day
            if (dayDifference == -1 || dayDifference >= 1)
                return true;
            return false;
        }

        /// <summary>
        /// This method only clears loginDateStrings and never appends today's date.
        /// </summary>
        public static void ShowDailyLogin(UnityAction toCallOnSceneClosed)
        {
            var player = Game.GetComponent<Player>();
            var dayDifference = GetDayDifference();

            // dayNumber stays 0 if this is called on the same day as the last login, or with a
            // negative difference. After 7 entries the cycle restarts at day 1 even with no gap.
            // Otherwise the day is the count plus 1, so 3 entries give day 4.
            var dayNumber = 0;

            // check if 7 days has passed OR
            // streak is broken
            if (player.loginDateStrings.Count >= 7 || dayDifference == -1
                // more than one day has passed since the last login
                || dayDifference > 1)
            {
                // reset to day 1
                dayNumber = 1;

                // refresh dates for login strings
                player.loginDateStrings = new System.Collections.Generic.List<string>();

            }
            // streak is not broken
            else if (dayDifference == 1)
            {
                // increment
                dayNumber = player.loginDateStrings.Count + 1;
            }

            // show the daily login scene
            SceneSwitcher.SwitchToDailyLoginScene(dayNumber, toCallOnSceneClosed);
        }

        // -1 if no login date strings were added yet
        private static int GetDayDifference()
        {
            // Returns -1 for an empty list and otherwise whole calendar days since the last entry.
            var player = Game.GetComponent<Player>();
            // no login date strings added yet
            if (player.loginDateStrings.Count <= 0) return -1;

            // last entry
            var dateStr = player.loginDateStrings[player.loginDateStrings.Count - 1];
            // DateTime.Parse conversts string to DateTime type
            var lastLoggedInDay = DateTime.Parse(dateStr).Date;
            // Comparing only the .Date parts means 23:59 to 00:01 counts as a difference of 1.
            var currentDate = Game.GetCurrentDate().Date;

            // DateTime.Parse reads the stored string with the current culture.
            return (currentDate - lastLoggedInDay).Days;
        }
        #endregion
    }
}
