using UnityEngine;

namespace Model
{
    public static class LevelCalculator
    {
        /// <summary>
        /// A level is played in stages, one more for each level: level 1 has 3.
        /// </summary>
        private static int stagesOf(int level)
        {
            return 2 + level;
        }

        public static float progressFor(int completedLevels, int level)
        {
            return Mathf.Min(completedLevels / (float) stagesOf(level), 1f);
        }

        public static float goldMultiplierFor(int level)
        {
            return level;
        }

        /// <summary>
        /// Grows by a tenth, compounded, with every level.
        /// </summary>
        public static float secondaryGoldMultiplierFor(int level)
        {
            return Mathf.Pow(1.1f, level - 1);
        }
    }
}
