using UnityEngine;

namespace Dig
{
    public static class Vibrator
    {
        public static void shortFeedback()
        {
            Handheld.Vibrate();
        }
    }
}
