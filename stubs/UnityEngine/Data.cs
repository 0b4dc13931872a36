// Stand-in for Unity's PlayerPrefs and WWW (UnityEngine): not the real engine. PlayerPrefs live in
// a text file under Application.persistentDataPath; WWW makes a real HTTP GET, but only to the
// address in GAME_WEB_BASE (no renderer, no sound, state only).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    /// <summary>Kept in persistentDataPath/PlayerPrefs.txt, one "type TAB key TAB value" line per
    /// entry (backslash, tab and line breaks escaped); read on first use and again whenever
    /// persistentDataPath changes, written by Save and when the application pauses, as on a phone.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string file;

        static Dictionary<string, object> Values
        {
            get
            {
                string f = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
                if (f != file)
                {
                    file = f;
                    values = Load(f);
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");

        public static void DeleteKey(string key) => Values.Remove(key);

        static void Set(string key, object value) => Values[key] = value;

        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (var pair in Values)
            {
                string type = pair.Value is int ? "i" : pair.Value is float ? "f" : "s";
                string text = pair.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(text)).Append('\n');
            }
            File.WriteAllText(file, sb.ToString());
        }

        static Dictionary<string, object> Load(string f)
        {
            var d = new Dictionary<string, object>();
            if (!File.Exists(f))
                return d;
            foreach (string line in File.ReadAllLines(f))
            {
                string[] p = line.Split('\t');
                if (p.Length != 3)
                    continue;
                string key = Unescape(p[1]), text = Unescape(p[2]);
                if (p[0] == "i" && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                    d[key] = i;
                else if (p[0] == "f" && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float x))
                    d[key] = x;
                else if (p[0] == "s")
                    d[key] = text;
            }
            return d;
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length)
                {
                    sb.Append(s[i]);
                    continue;
                }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    /// <summary>A GET started at construction, answered asynchronously. GAME_WEB_BASE (scheme, host
    /// and port) replaces those of the URL; without it the request fails at once as an unknown host.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();

        volatile bool done;
        byte[] bytes_ = new byte[0];
        string error_;

        public WWW(string url)
        {
            string web = Environment.GetEnvironmentVariable("GAME_WEB_BASE");
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri))
                Finish("Malformed URL: " + url);
            else if (string.IsNullOrEmpty(web))
                Finish("Could not resolve host: " + uri.Host);
            else
                Fetch(web.TrimEnd('/') + uri.PathAndQuery);
        }

        async void Fetch(string target)
        {
            string error = null;
            try
            {
                using (HttpResponseMessage r = await client.GetAsync(target))
                {
                    bytes_ = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode)
                        error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            Finish(error);
        }

        void Finish(string error)
        {
            error_ = error;
            done = true;
        }

        public bool isDone => done;
        public byte[] bytes => done ? bytes_ : new byte[0];
        public string text => done ? Encoding.UTF8.GetString(bytes_) : "";
        public string error => done ? error_ : null;
        public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;
    }
}
