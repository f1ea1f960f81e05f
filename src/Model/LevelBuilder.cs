using UnityEngine;

namespace Model
{
    public static class LevelBuilder
    {
        private const int GOLD_BOOST_SECONDS = 30;

        /// <summary>
        /// Higher levels bring more, wider and taller groups of bigger cubes. The groups stand in
        /// two rows in front of the garage, far enough apart for their piles and the cars between.
        /// </summary>
        public static LevelData generateFor(int level)
        {
            var levelData = new LevelData {cubeSize = Mathf.Min(0.5f + 0.05f * level, 1.2f)};
            int groupCount = Mathf.Min(1 + level / 2, 6);
            int radius = Mathf.Min(3 + level / 4, 6);
            int h = Mathf.Min(3 + level / 3, 6);
            float halfWidth = radius * levelData.cubeSize;
            float spacing = 2 * halfWidth + 6f;
            for (int i = 0; i < groupCount; i++)
            {
                var group = new LevelData.CubeGroup
                {
                    radius = radius,
                    h = h,
                    position = new Vector3(8f + halfWidth + spacing * (i / 2), 0f, (i % 2 - 0.5f) * spacing)
                };
                levelData.groups.Add(group);
                levelData.cubeCount += group.getCubeCount();
            }

            return levelData;
        }

        public static int goldBoostTime()
        {
            return GOLD_BOOST_SECONDS;
        }
    }
}
