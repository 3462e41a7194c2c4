// Stand-in for the rest of Unity's engine that the game calls: input fed by the host, PlayerPrefs in
// a file in the working directory, shader globals, materials, sound, particles, animation and the log.
// Nothing is drawn or heard: sounds and particles only keep whether they play.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum TouchPhase { Began, Ended }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    // the host releases keys, holds axes and lays touches; released keys and touches last one frame
    public static class Input
    {
        public static readonly HashSet<string> keysReleased = new HashSet<string>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static bool GetKeyUp(string name) => keysReleased.Contains(name);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
    }

    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs => prefs ??= File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) =>
            Prefs.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        /// <summary>
        /// Changes stay in memory until Save is called here; Unity also writes them when the
        /// application quits.
        /// </summary>
        public static void SetInt(string key, int value) => Prefs[key] = value.ToString();
        public static void SetFloat(string key, float value) => Prefs[key] = value.ToString(CultureInfo.InvariantCulture);

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }

        public static void Save() => File.WriteAllLines(FileName, Prefs.Select(p => p.Key + "=" + p.Value));
    }

    public static class Shader
    {
        static readonly List<string> names = new List<string>();
        static readonly Dictionary<int, object> globals = new Dictionary<int, object>();

        public static int PropertyToID(string name)
        {
            if (!names.Contains(name))
            {
                names.Add(name);
            }
            return names.IndexOf(name);
        }

        public static void SetGlobalVector(int nameID, Vector3 value) => globals[nameID] = value;
        public static void SetGlobalFloat(int nameID, float value) => globals[nameID] = value;
        public static Vector3 GetGlobalVector(string name) => globals.TryGetValue(PropertyToID(name), out object v) ? (Vector3)v : Vector3.zero;
    }

    public class Material
    {
        public Color color;
    }

    public class Renderer : Component
    {
        public Material[] materials;
    }

    public class AudioSource : Component
    {
        public bool mute;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    // nothing is animated here
    public class Animator : Component
    {
        /// <summary>
        /// In .NET, string.GetHashCode differs from one run to the next, so these hashes are not
        /// stable across runs as Unity's are.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();
        public void SetTrigger(string name) { }
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.Error.WriteLine(message);
    }

    public class ExecuteInEditMode : System.Attribute { }
    public class SerializeField : System.Attribute { }

    public class RangeAttribute : System.Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
