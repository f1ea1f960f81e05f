using UnityEngine;

namespace ui
{
    public class UiGameCenter : MonoBehaviour
    {
        private const string LEVEL_LEADERBOARD_ID = "level";

        private static UiGameCenter instance;

        void Awake()
        {
            instance = this;
        }

        public static UiGameCenter getInstance()
        {
            return instance;
        }

        /// <summary>
        /// The level reached is the player's score on the level leaderboard.
        /// </summary>
        public void reportLevel(int level)
        {
            Social.ReportScore(level, LEVEL_LEADERBOARD_ID, success => Debug.Log("Level " + level + " reported: " + success));
        }
    }
}
