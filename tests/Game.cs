using System.Linq;
using System.Reflection;
using data;
using Dig;
using Example;
using Model;
using UnityEngine;
using Xunit;

// The game keeps its state in statics and the engine runs one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the game as a first install would: empty PlayerPrefs and the game's caches cleared,
    /// then the example's scene.
    /// </summary>
    static class Game
    {
        public static Scene start(int level = 1, int completedStages = 0, int gold = 0)
        {
            PlayerPrefs.DeleteAll();
            clearCaches();
            for (int i = 1; i < level; i++) PlayerPreferences.incrementCurrentLevel();
            for (int i = 0; i < completedStages; i++) PlayerPreferences.incrementCurrentCompletedLevels();
            PlayerPreferences.incrementGoldBalanceBy(gold);
            return Scene.load();
        }

        /// <summary>Starts the game again on what PlayerPrefs hold.</summary>
        public static Scene restart()
        {
            clearCaches();
            return Scene.load();
        }

        static void clearCaches()
        {
            setStatic(typeof(PlayerPreferences), "goldCount", -1);
            setStatic(typeof(GarageState), "instance", null);
            setStatic(typeof(CarBuilder), "lastBoxDropTime", 0f);
            setStatic(typeof(CarBuilder), "spawned2LevelBoxes", 0);
            GameManager.firstLevelOnboarding = false;
            UnityEngine.Random.InitState(0);
        }

        static void setStatic(System.Type type, string name, object value) =>
            type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);

        /// <summary>The line of the screen that starts with prefix.</summary>
        public static string line(this Scene scene, string prefix) =>
            scene.show().Split('\n').Select(l => l.TrimEnd('\r')).First(l => l.StartsWith(prefix));

        public static int sum(this Scene scene, string prefix) =>
            scene.line(prefix).Substring(prefix.Length).Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Sum(int.Parse);

        /// <summary>Taps a button and lets the car's trip run out.</summary>
        public static void trip(this Scene scene, int button)
        {
            scene.tap(button);
            scene.wait(4);
        }

        /// <summary>Bombs the stage's groups into piles, then carries them all home.</summary>
        public static void clearStage(this Scene scene)
        {
            while (scene.sum("cube groups: ") > 0) scene.trip(1);
            scene.wait(1);
            while (scene.sum("piles: ") > 0) scene.trip(0);
            scene.wait(1);
        }
    }
}
