using System.Collections.Generic;
using UnityEngine;

namespace Model
{
    /// <summary>
    /// One stage of a level: its groups of cubes, where they stand, and the size of their cubes.
    /// </summary>
    public class LevelData
    {
        public int cubeCount;
        public float cubeSize;
        public List<CubeGroup> groups = new List<CubeGroup>();

        public class CubeGroup
        {
            public int radius;
            public int h;
            public Vector3 position;

            /// <summary>
            /// h layers of (2·radius)² cubes, as DigCubeGroup.build lays them.
            /// </summary>
            public int getCubeCount()
            {
                return 2 * radius * 2 * radius * h;
            }
        }
    }
}
