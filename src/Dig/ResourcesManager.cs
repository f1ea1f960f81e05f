using UnityEngine;

namespace Dig
{
    /// <summary>
    /// Loads a car type's art from Resources/Cars/TYPE/: its sprite, which serves every level of the
    /// type, and its model prefab, which holds a CarModel.
    /// </summary>
    public static class ResourcesManager
    {
        public static Sprite carSpriteOf(string type, int level)
        {
            return Resources.Load<Sprite>("Cars/" + type + "/sprite");
        }

        public static GameObject carModelPrefabOf(string type)
        {
            return Resources.Load<GameObject>("Cars/" + type + "/model");
        }
    }
}
