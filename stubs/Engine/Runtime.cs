// Stand-in for the engine's runtime services: time, logging, yield instructions, the application,
// player preferences, JSON, and the web requests (WWW) made through HttpClient.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        // Real seconds at the start of the frame; the game also reads DateTime.Now.
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup => Player.Now;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    /// <summary>
    /// Unity's SystemLanguage lists many more languages; here any culture whose neutral English
    /// name is not English or Spanish gives Unknown.
    /// </summary>
    public enum SystemLanguage { English, Spanish, Unknown }

    public static class Application
    {
        // The host sets it.
        public static string persistentDataPath = "";

        public static SystemLanguage systemLanguage
        {
            get
            {
                var culture = CultureInfo.CurrentCulture;
                var neutral = culture.IsNeutralCulture ? culture : culture.Parent;
                return Enum.TryParse(neutral.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        // Stands in for the device's advertising-id service: one id a run, tracking off, no error.
        static readonly string advertisingId = Guid.NewGuid().ToString();

        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            callback(advertisingId, false, null);
            return true;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Starts empty in every process: Save writes the file, but nothing here reads it back,
        /// unlike Unity, which loads the saved preferences at startup.
        /// </summary>
        internal static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static void SetString(string key, string value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var value) ? value : defaultValue;
        public static void Save() => File.WriteAllLines(Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"), values.Select(p => p.Key + "=" + p.Value));
    }

    // Public fields, enums as numbers.
    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json also writes and reads public properties, which Unity's JsonUtility
        /// skips because it handles only serializable fields.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public enum ThreadPriority { Low, BelowNormal, Normal, High }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(CultureInfo.InvariantCulture));
    }

    // A GET, or a form POST; a file:// address is read from disk.
    public class WWW
    {
        static readonly HttpClient http = new HttpClient();
        readonly Task<byte[]> request;
        public ThreadPriority threadPriority = ThreadPriority.Normal;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form) { request = Fetch(url, form); }

        static async Task<byte[]> Fetch(string url, WWWForm form)
        {
            if (url.StartsWith("file://"))
                return await File.ReadAllBytesAsync(url.Substring("file://".Length));
            using var response = form == null ? await http.GetAsync(url) : await http.PostAsync(url, new FormUrlEncodedContent(form.fields));
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
            return await response.Content.ReadAsByteArrayAsync();
        }

        public bool isDone => request.IsCompleted;
        public string error => request.IsFaulted ? request.Exception.GetBaseException().Message : null;
        public byte[] bytes => request.IsCompletedSuccessfully ? request.Result : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
    }
}
