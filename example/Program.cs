// The start: loads the scene, then plays the commands read from standard input, one a line.
using System;
using System.Globalization;

namespace Example
{
    public static class Program
    {
        const string USAGE = "usage: tap N | wait S | garage N | drag A B | boost | show";

        public static void Main()
        {
            var scene = Scene.load();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (!play(scene, words)) Console.WriteLine(USAGE);
            }
        }

        static bool play(Scene scene, string[] words)
        {
            int a = words.Length > 1 && int.TryParse(words[1], out var n) ? n : -1;
            int b = words.Length > 2 && int.TryParse(words[2], out var m) ? m : -1;
            int slots = scene.garageSlots.Length;
            switch (words[0])
            {
                case "tap" when words.Length == 2 && a >= 0 && a < scene.dispatchButtonCount:
                    scene.tap(a);
                    return true;
                case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) && seconds >= 0:
                    scene.wait(seconds);
                    return true;
                case "garage" when words.Length == 2 && a >= 0 && a < slots:
                    scene.garage(a);
                    return true;
                case "drag" when words.Length == 3 && a >= 0 && a < slots && b >= 0 && b < slots:
                    scene.drag(a, b);
                    return true;
                case "boost" when words.Length == 1:
                    scene.boost();
                    return true;
                case "show" when words.Length == 1:
                    Console.Write(scene.show());
                    return true;
                default:
                    return false;
            }
        }
    }
}
