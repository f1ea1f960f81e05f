/*
 * Static wrapper over Unity PlayerPrefs that stores the player's level, completed-level count,
 * gold, box counts, garage state and two one-time flags under fixed keys. Gold also has an
 * in-memory copy, goldCount, which is loaded lazily and updated on every change, and each change
 * dispatches GoldCountChanged on Unibus. Garage state is saved as JSON through JsonUtility.
 */
using DefaultNamespace;
using Model;
using UnibusEvent;
using UnityEngine;

namespace data
{
    public static class PlayerPreferences
    {
        private const string CURRENT_LEVEL_KEY = "CURRENT_LEVEL";
        /// <summary>
        /// -1 means not yet loaded; getGoldBalance fills it and canBuyFor reads it.
        /// </summary>
        private static int goldCount = -1;
        private const string CURRENT_COMPLETED_LEVELS_KEY = "CURRENT_COMPLETED_LEVELS";
        private const string GOLD_BALANCE = "GOLD_BALANCE";
        private const string GARAGE_STATE_KEY = "GARAGE_STAT";
        private const string BOX_COUNT_KEY = "BOX_COUNT";
        private const string LIFETIME_COLLECTED_BOXES_KEY = "LIFETIME_COLLECTED_BOXES";
        private const string HAS_OPENED_GARAGE = "HAS_OPENED_GARAGE";
        private const string HAS_SHOWN_CAR_INFO = "HAS_SHOW_CAR_INFO";

        public static bool hasShownCarInfo()
        {
            // Only exactly 1 counts as shown, whereas getHasOpenedGarage accepts any non-zero
            // value.
            return PlayerPrefs.GetInt(HAS_SHOWN_CAR_INFO, 0) == 1;
        }

        public static void setHasShownCarInfo()
        {
            PlayerPrefs.SetInt(HAS_SHOWN_CAR_INFO, 1);
        }

        public static int getBoxCount()
        {
            return PlayerPrefs.GetInt(BOX_COUNT_KEY, 0);
        }

        public static int decrementBoxCount()
        {
            int boxCount = getBoxCount();
            int newCount = boxCount - 1;
            // Clamps at zero, so decrementing an empty box count stores and returns 0.
            if (newCount < 0)
            {
                newCount = 0;
            }

            PlayerPrefs.SetInt(BOX_COUNT_KEY, newCount);
            return newCount;
        }

        public static int incrementBoxCount()
        {
            // Every collected box also raises the lifetime total, which no method here lowers.
            incrementLifetimeCollectedBoxes();
            int boxCount = getBoxCount() + 1;
            PlayerPrefs.SetInt(BOX_COUNT_KEY, boxCount);
            return boxCount;
        }

        public static int getCurrentLevel()
        {
            // A fresh install starts at level 1.
            return PlayerPrefs.GetInt(CURRENT_LEVEL_KEY, 1);
        }

        public static void incrementCurrentLevel()
        {
            int currentLevel = getCurrentLevel();
            PlayerPrefs.SetInt(CURRENT_LEVEL_KEY, currentLevel + 1);
        }

        public static int getCurrentCompletedLevels()
        {
            return PlayerPrefs.GetInt(CURRENT_COMPLETED_LEVELS_KEY, 0);
        }

        public static void incrementCurrentCompletedLevels()
        {
            PlayerPrefs.SetInt(CURRENT_COMPLETED_LEVELS_KEY, getCurrentCompletedLevels() + 1);
        }

        public static void resetCurrentCompletedLevels()
        {
            PlayerPrefs.SetInt(CURRENT_COMPLETED_LEVELS_KEY, 0);
        }

        /// <summary>
        /// Loads the cache on first use, but the returned value is always read from PlayerPrefs.
        /// </summary>
        public static int getGoldBalance()
        {
            if (goldCount == -1)
            {
                goldCount = PlayerPrefs.GetInt(GOLD_BALANCE, 0);
            }
            return PlayerPrefs.GetInt(GOLD_BALANCE, 0);
        }

        public static bool canBuyFor(Price price)
        {
            if (goldCount == -1)
            {
                getGoldBalance();
            }

            // Compares against the cached balance: 120 gold can pay a 100-gold price but not a
            // 150-gold one.
            return goldCount >= price.gold;
        }

        public static int incrementGoldBalanceBy(int amount)
        {
            int newBalance = getGoldBalance() + amount;
            PlayerPrefs.SetInt(GOLD_BALANCE, newBalance);
            goldCount = newBalance;
            Unibus.Dispatch(new GoldCountChanged(newBalance));

            return newBalance;
        }

        public static bool decrementGoldBalanceBy(int amount)
        {
            int oldBalance = getGoldBalance();
            // Refuses without changing anything if the balance would go negative, so 30 gold minus
            // 50 returns false.
            if (oldBalance - amount < 0)
            {
                return false;
            }

            int newBalance = oldBalance - amount;
            // The cache and listeners are updated before the stored value is written.
            goldCount = newBalance;
            Unibus.Dispatch(new GoldCountChanged(newBalance));

            PlayerPrefs.SetInt(GOLD_BALANCE, oldBalance - amount);
            return true;
        }

        public static GarageState getGarageState()
        {
            string data = PlayerPrefs.GetString(GARAGE_STATE_KEY);
            // PlayerPrefs.GetString returns an empty string when the key is absent, so an unsaved
            // garage yields null and callers must handle that.
            if (data == null || data.Equals(string.Empty))
            {
                return null;
            }
            
            return JsonUtility.FromJson<GarageState>(PlayerPrefs.GetString(GARAGE_STATE_KEY, "{}"));
        }

        public static void setGarageState(GarageState garageState)
        {
            string garageString = JsonUtility.ToJson(garageState);
            PlayerPrefs.SetString(GARAGE_STATE_KEY, garageString);
        }

        public static int getLifetimeCollectedBoxes()
        {
            return PlayerPrefs.GetInt(LIFETIME_COLLECTED_BOXES_KEY, 0);
        }

        private static void incrementLifetimeCollectedBoxes()
        {
            PlayerPrefs.SetInt(LIFETIME_COLLECTED_BOXES_KEY, getLifetimeCollectedBoxes() + 1);
        }

        public static void setHasOpenedGarage()
        {
            PlayerPrefs.SetInt(HAS_OPENED_GARAGE, 1);
        }

        public static bool getHasOpenedGarage()
        {
            return PlayerPrefs.GetInt(HAS_OPENED_GARAGE, 0) != 0;
        }
    }
    
    
}
