// Stand-in for Unity's value types and data services: Vector2, Vector3, Color, Mathf, Random, TextAsset,
// PlayerPrefs (kept in the file that the setting PLAYERPREFS names, PlayerPrefs.txt by default) and WWW (a real
// HTTP GET through HttpClient; the setting http_proxy points it at a proxy).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero { get { return new Vector2(0, 0); } }

        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y); }

        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }

        public static Vector3 one { get { return new Vector3(1, 1, 1); } }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) { return (int)Math.Floor(f); }

        /// <summary>Halves go to the even number, as in Unity.</summary>
        public static int RoundToInt(float f) { return (int)Math.Round(f); }

        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

        public static int Abs(int value) { return Math.Abs(value); }

        public static int Max(int a, int b) { return Math.Max(a, b); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>From min up to max, max left out.</summary>
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static string FileName { get { return Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.txt"; } }

        /// <summary>Reads the file at start: a line a key, "type, tab, key, tab, value".</summary>
        internal static void Load()
        {
            values = new Dictionary<string, object>();
            if (!File.Exists(FileName)) return;
            foreach (var line in File.ReadAllLines(FileName))
            {
                var part = line.Split('\t');
                if (part[0] == "int") values[part[1]] = int.Parse(part[2], CultureInfo.InvariantCulture);
                else if (part[0] == "float") values[part[1]] = float.Parse(part[2], CultureInfo.InvariantCulture);
                else values[part[1]] = part[2];
            }
        }

        public static void Save()
        {
            File.WriteAllLines(FileName, values.Select(v => string.Format(CultureInfo.InvariantCulture, "{0}\t{1}\t{2}",
                v.Value is int ? "int" : v.Value is float ? "float" : "string", v.Key, v.Value)));
        }

        static T Get<T>(string key, T defaultValue)
        {
            object value;
            return values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }

        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }

        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }

        public static void SetInt(string key, int value) { values[key] = value; }

        public static void SetFloat(string key, float value) { values[key] = value; }

        public static void SetString(string key, string value) { values[key] = value ?? string.Empty; }
    }

    public class WWW
    {
        readonly Task<string> request;

        public WWW(string url)
        {
            request = Get(url);
        }

        static async Task<string> Get(string url)
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            var handler = new HttpClientHandler { UseProxy = proxy != null, Proxy = proxy == null ? null : new WebProxy(proxy) };
            try
            {
                using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) })
                    return await client.GetStringAsync(url);
            }
            catch (Exception)
            {
                // Any failure, a timeout included, comes back only as empty text. Unity's WWW also
                // reports a failure through an error property, which this stub does not have.
                return string.Empty;
            }
        }

        /// <summary>The body of the answer, empty when the request failed.</summary>
        public string text { get { return request.Result; } }

        internal void Wait()
        {
            request.Wait();
        }
    }
}
