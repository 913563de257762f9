// Stand-in for Unity's value types and small services (UnityEngine): vectors, colours, Mathf, a seedable
// Random, Debug (to stderr), Resources (JSON data tables, blank placeholder sprites), Application,
// PlayerPrefs (in memory: read only by the save migration paths) and WWW.EscapeURL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityStub;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 one { get { return new Vector2(1, 1); } }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Vector4 one { get { return new Vector4(1, 1, 1, 1); } }
        public static Vector4 zero { get { return new Vector4(0, 0, 0, 0); } }
        public static Vector4 operator *(Vector4 a, float d) { return new Vector4(a.x * d, a.y * d, a.z * d, a.w * d); }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
        public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color clear { get { return new Color(0, 0, 0, 0); } }
        public static implicit operator Color(Vector4 v) { return new Color(v.x, v.y, v.z, v.w); }
        public static implicit operator Vector4(Color c) { return new Vector4(c.r, c.g, c.b, c.a); }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public static class Mathf
    {
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
        public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) { random = new System.Random(seed); }
        /// <summary>An int in [min, max); min when the range is empty.</summary>
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(message); }
        /// <summary>
        /// Errors go through the same Engine.Log call as plain messages and differ only by an
        /// "Error: " prefix, unlike Unity, which logs them as a separate error type.
        /// </summary>
        public static void LogError(object message) { Engine.Log("Error: " + message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Reads Resources/&lt;path&gt;.json, which names its Entity class ("entity") and holds its sheets.</summary>
        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object asset)) return asset;
            string file = Path.Combine(Engine.ResourcesRoot, path + ".json");
            if (!File.Exists(file)) return null;
            string json = File.ReadAllText(file);
            string entity = JsonDocument.Parse(json).RootElement.GetProperty("entity").GetString();
            Type type = Engine.FindType(entity);
            asset = (Object)JsonSerializer.Deserialize(json, type, new JsonSerializerOptions { IncludeFields = true });
            asset.name = entity;
            loaded[path] = asset;
            return asset;
        }

        /// <summary>There is no art here: a sprite is a blank placeholder named after its path.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // Sprites skip the file lookup. Any path, even one with nothing behind it, gives a new
            // blank Sprite on each call, where Unity returns null for a path that holds no asset.
            if (typeof(T) == typeof(Sprite)) return (T)(Object)new Sprite(path);
            return Load(path) as T;
        }
    }

    public enum RuntimePlatform { Android, IPhonePlayer, OSXPlayer }

    public static class Application
    {
        /// <summary>
        /// These are fixed values: the platform is always Android and the version always "1.0",
        /// whereas Unity reports the running platform and the player's configured version.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string version { get { return "1.0"; } }
        /// <summary>There is no browser: the URL is printed.</summary>
        public static void OpenURL(string url) { Engine.Print("OpenURL: " + url); }
    }

    /// <summary>Unity's own preferences, in memory: only the save migration paths read them.</summary>
    public static class PlayerPrefs
    {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void DeleteAll() { values.Clear(); }
        /// <summary>
        /// Saving does nothing and the values live only in the dictionary, so nothing carries over
        /// between runs, unlike Unity, which writes preferences to disk.
        /// </summary>
        public static void Save() { }
    }

    public static class WWW
    {
        public static string EscapeURL(string s) { return System.Net.WebUtility.UrlEncode(s); }
    }
}
