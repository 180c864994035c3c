/*
 * Decides from the player's saved login dates whether the daily login scene may open and which
 * streak day it shows.
 */
using System;
using System.Collections.Generic;
using Wellador;
using UnityEngine.Events;

namespace VeldaVel
{
    public class DailyLoginManager
    {
        public static bool CanShowDailyLogin()
        {
            var dayDifference = GetDayDifference();
            if (dayDifference == -1 || dayDifference >= 1)
            {
                return true;
            }

            return false;
        }

        public static void ShowDailyLogin(UnityAction toCallOnSceneClosed)
        {
            var player = Game.GetComponent<Player>();
            
            var dayDifference = GetDayDifference();
            var currentDayNumber = 0;
            // The streak restarts at day 1, with an emptied list, after seven dates, with no
            // dates, or after a gap of more than one day. The next day continues it: three dates
            // ending yesterday give day 4. A gap of 0 leaves day 0.
            if (player.loginDates.Count >= 7 || dayDifference == -1 || dayDifference > 1)
            {
                currentDayNumber = 1;
                player.loginDates = new List<DateTime>();
            }
            else if (dayDifference == 1)
            {
                currentDayNumber = player.loginDates.Count + 1;
            }

            SceneSwitcher.SwitchToDailyLoginScene(currentDayNumber, toCallOnSceneClosed);
        }

        private static int GetDayDifference()
        {
            var player = Game.GetComponent<Player>();
            if (player.loginDates.Count <= 0)
            {
                return -1;
            }

            // Only the last date counts, and Date drops the time, so 23:50 one day and 00:10 the
            // next differ by 1.
            var lastLogin = player.loginDates[player.loginDates.Count - 1];
            DateTime lastLoginDate = lastLogin.Date;

            DateTime currentDate = Game.GetCurrentDate().Date;

            int dayDifference = (currentDate - lastLoginDate).Days;

            return dayDifference;
        }
    }
}
