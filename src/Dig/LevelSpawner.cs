using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.AI;

namespace Dig
{
    /// <summary>
    /// Lays out a stage's cube groups and answers the cars' searches for targets among them. Lives on
    /// the GameManager's object, beside its NavMeshSurface.
    /// </summary>
    public class LevelSpawner : MonoBehaviour
    {
        private static LevelSpawner instance;

        [SerializeField] private GameObject cubePrefab;
        [SerializeField] private GameObject digPilePrefab;
        [SerializeField] private GameObject bombPrefab;

        private readonly List<DigCubeGroup> digCubeGroups = new List<DigCubeGroup>();

        void Awake()
        {
            instance = this;
        }

        public void spawn(LevelData levelData)
        {
            foreach (var group in levelData.groups)
            {
                var digCubeGroup = new GameObject("DigCubeGroup").AddComponent<DigCubeGroup>();
                digCubeGroup.transform.position = group.position;
                digCubeGroup.initialize(group, levelData.cubeSize, cubePrefab, digPilePrefab);
                digCubeGroups.Add(digCubeGroup);
            }
        }

        /// <summary>
        /// Removes the groups, and with them their piles.
        /// </summary>
        public void despawnAll()
        {
            foreach (var digCubeGroup in digCubeGroups)
            {
                Destroy(digCubeGroup.gameObject);
            }

            digCubeGroups.Clear();
        }

        public void rebuildNavMeshSurface()
        {
            GetComponent<NavMeshSurface>().BuildNavMesh();
        }

        public static void dropBombFor(Vector3 position, DigCubeGroup group, int attack)
        {
            var bomb = Instantiate(instance.bombPrefab).GetComponent<DigBomb>();
            bomb.transform.position = position;
            bomb.initialize(group, attack);
        }

        public static DigPile randomActiveDigPile(DigPile current)
        {
            return randomOtherThan(current, activeDigPiles());
        }

        /// <summary>
        /// The current pile stays a candidate while it holds cubes, so a car may take from it again.
        /// </summary>
        public static DigPile closestActiveDigPileFrom(Vector3 position, DigPile current)
        {
            return closestTo(position, activeDigPiles());
        }

        public static DigCubeGroup randomActiveDigCubeGroup(DigCubeGroup current)
        {
            return randomOtherThan(current, activeDigCubeGroups());
        }

        /// <summary>
        /// The current group stays a candidate while it has cubes, so a car bombs it round after round.
        /// </summary>
        public static DigCubeGroup closestActiveDigCubeGroupFrom(Vector3 position, DigCubeGroup current)
        {
            return closestTo(position, activeDigCubeGroups());
        }

        /// <summary>
        /// Piles that still exist and hold cubes: an emptied pile is only destroyed at the end of the frame.
        /// </summary>
        private static List<DigPile> activeDigPiles()
        {
            var piles = new List<DigPile>();
            foreach (var group in instance.digCubeGroups)
            {
                if (group == null) continue;
                piles.AddRange(group.getDigPiles().FindAll(pile => pile != null && pile.cubeCount > 0));
            }

            return piles;
        }

        private static List<DigCubeGroup> activeDigCubeGroups()
        {
            return instance.digCubeGroups.FindAll(group => group != null && group.hasAnyCubesLeft());
        }

        private static T randomOtherThan<T>(T current, List<T> candidates) where T : Component
        {
            candidates.Remove(current);
            return candidates.Count == 0 ? null : candidates[Random.Range(0, candidates.Count)];
        }

        private static T closestTo<T>(Vector3 position, List<T> candidates) where T : Component
        {
            T closest = null;
            foreach (var candidate in candidates)
            {
                if (closest == null || Vector3.Distance(position, candidate.transform.position) < Vector3.Distance(position, closest.transform.position))
                {
                    closest = candidate;
                }
            }

            return closest;
        }
    }
}
