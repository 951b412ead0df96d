// Stand-in for Xamarin.Essentials, written from the app's calls (not the plug-in's source).
// Preferences keeps string values in a flat JSON file under AppDataDirectory, so they survive app restarts.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly object Gate = new object();

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        public static string Get(string key, string defaultValue)
        {
            lock (Gate)
            {
                return Load().TryGetValue(key, out string value) ? value : defaultValue;
            }
        }

        public static void Set(string key, string value)
        {
            lock (Gate)
            {
                Dictionary<string, string> values = Load();
                values[key] = value;
                Save(values);
            }
        }

        public static void Remove(string key)
        {
            lock (Gate)
            {
                Dictionary<string, string> values = Load();
                values.Remove(key);
                Save(values);
            }
        }

        private static Dictionary<string, string> Load()
        {
            var values = new Dictionary<string, string>();
            string path = FilePath;
            if (!File.Exists(path))
            {
                return values;
            }
            string text = File.ReadAllText(path, Encoding.UTF8);
            int i = 0;
            Skip(text, ref i);
            Expect(text, ref i, '{');
            Skip(text, ref i);
            if (i < text.Length && text[i] == '}')
            {
                return values;
            }
            while (true)
            {
                Skip(text, ref i);
                string key = ReadString(text, ref i);
                Skip(text, ref i);
                Expect(text, ref i, ':');
                Skip(text, ref i);
                string value;
                if (string.CompareOrdinal(text, i, "null", 0, 4) == 0)
                {
                    value = null;
                    i += 4;
                }
                else
                {
                    value = ReadString(text, ref i);
                }
                values[key] = value;
                Skip(text, ref i);
                if (i < text.Length && text[i] == ',')
                {
                    i++;
                    continue;
                }
                Expect(text, ref i, '}');
                return values;
            }
        }

        private static void Save(Dictionary<string, string> values)
        {
            var sb = new StringBuilder("{");
            bool first = true;
            foreach (KeyValuePair<string, string> pair in values)
            {
                if (!first)
                {
                    sb.Append(',');
                }
                first = false;
                WriteString(sb, pair.Key);
                sb.Append(':');
                if (pair.Value == null)
                {
                    sb.Append("null");
                }
                else
                {
                    WriteString(sb, pair.Value);
                }
            }
            sb.Append('}');
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }

        private static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        private static string ReadString(string text, ref int i)
        {
            Expect(text, ref i, '"');
            var sb = new StringBuilder();
            while (i < text.Length && text[i] != '"')
            {
                char c = text[i++];
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (i >= text.Length)
                {
                    break;
                }
                char e = text[i++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (i + 4 > text.Length)
                        {
                            throw new InvalidDataException("Bad escape in preferences file");
                        }
                        sb.Append((char)System.Convert.ToInt32(text.Substring(i, 4), 16));
                        i += 4;
                        break;
                    default: sb.Append(e); break;
                }
            }
            Expect(text, ref i, '"');
            return sb.ToString();
        }

        private static void Skip(string text, ref int i)
        {
            while (i < text.Length && char.IsWhiteSpace(text[i]))
            {
                i++;
            }
        }

        private static void Expect(string text, ref int i, char c)
        {
            if (i >= text.Length || text[i] != c)
            {
                throw new InvalidDataException("Bad preferences file at " + i);
            }
            i++;
        }
    }
}
