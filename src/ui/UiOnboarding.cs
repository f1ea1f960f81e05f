using UnityEngine;

namespace ui
{
    /// <summary>
    /// The first level's two hints: destroy the cubes, then dispatch a car to carry the piles home.
    /// </summary>
    public class UiOnboarding : MonoBehaviour
    {
        private static UiOnboarding instance;

        [SerializeField] private GameObject destroyCubesHint;
        [SerializeField] private GameObject dispatchCarHint;

        void Awake()
        {
            instance = this;
        }

        public static void showDestroyCubes()
        {
            instance.destroyCubesHint.SetActive(true);
        }

        public static void hideDestroyCubes()
        {
            instance.destroyCubesHint.SetActive(false);
        }

        public static void showDispatchCar()
        {
            instance.dispatchCarHint.SetActive(true);
        }

        public static void hideDispatchCar()
        {
            instance.dispatchCarHint.SetActive(false);
        }
    }
}
