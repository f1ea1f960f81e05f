// Plain stand-in for the Unity engine, not Unity's code: values, maths, time, saving, the built-in
// components the game uses, art loading, and stand-ins for the device (Handheld) and Game Center
// (Social). Nothing is drawn, played or vibrated.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : zero;

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
        public static Vector3 operator *(float k, Vector3 a) => a * k;

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f);
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180f;
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
    }

    /// <summary>Seeded the same way on every start, so a run can be played again.</summary>
    public static class Random
    {
        static System.Random random = new System.Random(0);

        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => minInclusive >= maxExclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + random.Next(int.MaxValue) / (float)(int.MaxValue - 1) * (maxInclusive - minInclusive);
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        /// <summary>
        /// Each frame lasts a fixed 0.02 seconds here, unlike Unity, where deltaTime is the
        /// measured length of the last frame; time is frameCount times this, so frame 50 gives 1
        /// second.
        /// </summary>
        public const float deltaTime = 0.02f;
        public static float time => (float)(frameCount * (double)deltaTime);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        /// <summary>
        /// Unlike Unity, which saves these values on the device, they are gone when the process
        /// ends.
        /// </summary>
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
    }

    /// <summary>Writes and reads the public and [SerializeField] fields, not properties.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver {Modifiers = {fieldsOnly}}
        };

        static void fieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            foreach (var property in info.Properties.Where(p => p.AttributeProvider is not FieldInfo).ToList()) info.Properties.Remove(property);
            foreach (var field in info.Type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SerializeField))))
            {
                var property = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
                property.Get = field.GetValue;
                property.Set = field.SetValue;
                info.Properties.Add(property);
            }
        }

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public class Sprite : Object
    {
    }

    public class Texture2D : Object
    {
        /// <summary>
        /// Width and height are ignored here, unlike Unity, where the texture keeps them and holds
        /// pixels of that size.
        /// </summary>
        public Texture2D(int width, int height)
        {
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture2D mainTexture;
    }

    public class Renderer : Component
    {
        [NonSerialized] Material ownMaterial;
        public bool enabled = true;
        public Material material => ownMaterial ??= new Material();
    }

    public class BoxCollider : Component
    {
        public bool enabled = true;
        public Vector3 size = Vector3.one;
    }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            public Color startColor;
        }

        /// <summary>
        /// A fresh module comes back on each read, so a startColor set on it is lost; in Unity the
        /// module writes through to its particle system.
        /// </summary>
        public MainModule main => new MainModule();

        public void Play()
        {
        }
    }

    public class Animator : Behaviour
    {
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>Straight lines between the keys.</summary>
    public class AnimationCurve
    {
        readonly Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>
        /// The keys' tangents play no part here, unlike Unity, which eases between keys along them;
        /// for example keys (0, 0) and (2, 10) at time 0.5 give k 0.25 and so 2.5.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    float k = (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
                    return keys[i - 1].value + k * (keys[i].value - keys[i - 1].value);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    /// <summary>
    /// The build's Resources folder: the start registers each asset at its path, and Load finds it
    /// there (null when there is none).
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) => assets[path] = asset;
        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out var asset) ? asset as T : null;
    }

    /// <summary>The device: there is nothing here to vibrate.</summary>
    public static class Handheld
    {
        public static void Vibrate()
        {
        }
    }

    /// <summary>Game Center: no player is signed in here, so a report is logged and answers false.</summary>
    public static class Social
    {
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("Game Center: score " + score + " reported to " + board);
            callback(false);
        }
    }
}
