// Plain stand-in for Unity's PlayerPrefs, written from the game's callers: kept in memory, and
// written to a file (one key=value a line) once UseFile (a stand-in control) names one.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> data = new Dictionary<string, string>();
        static string file;

        public static string GetString(string _key) => GetString(_key, "");
        public static string GetString(string _key, string _defaultValue) => data.TryGetValue(_key, out string v) ? v : _defaultValue;

        public static void SetString(string _key, string _value)
        {
            data[_key] = _value;
            Write();
        }

        public static void DeleteAll()
        {
            data.Clear();
            Write();
        }

        /// <summary>
        /// Stand-in: forgets what is in memory, loads that file if it exists, and writes it on every
        /// change from now on; null = memory only.
        /// </summary>
        public static void UseFile(string _path)
        {
            data.Clear();
            file = _path;
            if (file == null || !File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                var sb = new StringBuilder();
                string key = null;
                for (int i = 0; i < line.Length; i++)
                {
                    char c = line[i];
                    if (c == '\\' && i + 1 < line.Length)
                    {
                        char n = line[++i];
                        sb.Append(n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                    }
                    else if (c == '=' && key == null)
                    {
                        key = sb.ToString();
                        sb.Clear();
                    }
                    else sb.Append(c);
                }
                if (key != null) data[key] = sb.ToString();
            }
        }

        static void Write()
        {
            if (file == null) return;
            var sb = new StringBuilder();
            foreach (var pair in data) sb.Append(Escape(pair.Key)).Append('=').Append(Escape(pair.Value)).Append('\n');
            File.WriteAllText(file, sb.ToString());
        }

        static string Escape(string _s) => _s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("=", "\\=");
    }
}
