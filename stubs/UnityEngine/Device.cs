// Stand-in for the device and the player around the game: Time, Input, Screen, PlayerPrefs (kept
// in a file between runs, as Unity keeps them) and the Android player's Java bridge, which prints
// each call and answers false to the typed ones (no ad is shown, not online).
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { UpArrow }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetKeyDown(KeyCode key) => Host.keysDown.Contains(key);
    }

    public static class Screen
    {
        public static int width { get; private set; } = 800;
        public static int height { get; private set; } = 480;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class PlayerPrefs
    {
        private static string filePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData, System.Environment.SpecialFolderOption.DoNotVerify), "unity3d", "playerprefs");
        private static Dictionary<string, string> values;

        /// <summary>The file the prefs are kept in; a test points it elsewhere.</summary>
        public static string FilePath
        {
            get => filePath;
            set { filePath = value; values = null; }
        }

        private static Dictionary<string, string> Values =>
            values ??= File.Exists(filePath) ? File.ReadAllLines(filePath).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllLines(filePath, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public class AndroidJavaObject
    {
        public void CallStatic(string methodName, params object[] args)
        {
            System.Console.WriteLine("android: " + methodName + "(" + string.Join(", ", args) + ")");
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            CallStatic(methodName, args);
            return default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return typeof(FieldType) == typeof(AndroidJavaObject) ? (FieldType)(object)new AndroidJavaObject() : default;
        }
    }
}
