// Stand-in for UnityEngine.PlayerPrefs (Unity 3): keys kept in a text file, one "kind<TAB>key<TAB>value" a line,
// written on every change. The file is EngineHost.PrefsPath (env MONSTERBALL_PREFS by default).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static string path;
		private static Dictionary<string, object> values;

		internal static string FilePath
		{
			get
			{
				if (path == null)
				{
					path = Environment.GetEnvironmentVariable("MONSTERBALL_PREFS");
					if (string.IsNullOrEmpty(path))
					{
						path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MonsterBall", "PlayerPrefs.txt");
					}
				}
				return path;
			}
			set
			{
				path = value;
				values = null;
			}
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values().TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values().TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values().TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }

		private static void Set(string key, object value)
		{
			Values()[key] = value;
			Save();
		}

		private static Dictionary<string, object> Values()
		{
			if (values == null)
			{
				values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
				{
					foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
					{
						string[] parts = line.Split('\t');
						if (parts.Length != 3)
						{
							continue;
						}
						string key = Unescape(parts[1]);
						string text = Unescape(parts[2]);
						if (parts[0] == "int")
						{
							values[key] = int.Parse(text, CultureInfo.InvariantCulture);
						}
						else if (parts[0] == "float")
						{
							values[key] = float.Parse(text, CultureInfo.InvariantCulture);
						}
						else
						{
							values[key] = text;
						}
					}
				}
			}
			return values;
		}

		private static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values())
			{
				string kind = pair.Value is int ? "int" : (pair.Value is float ? "float" : "string");
				string text = pair.Value is float ? ((float)pair.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				sb.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(text)).Append('\n');
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			File.WriteAllText(FilePath, sb.ToString(), Encoding.UTF8);
		}

		private static string Escape(string s)
		{
			return (s ?? "").Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					i++;
					sb.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
				}
				else
				{
					sb.Append(s[i]);
				}
			}
			return sb.ToString();
		}
	}
}
