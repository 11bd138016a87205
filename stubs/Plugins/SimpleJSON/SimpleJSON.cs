// Stand-in for the SimpleJSON library (wiki.unity3d.com): parses and writes JSON text; only the members the game calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
	public abstract class JSONNode
	{
		// A missing key reads as null.
		public virtual JSONNode this[string key] { get { return null; } }

		public virtual string Value { get { return ToString(); } }

		public virtual int AsInt
		{
			get
			{
				double value;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (int)value : 0;
			}
		}

		internal static string Quote(string value)
		{
			StringBuilder sb = new StringBuilder("\"");
			foreach (char c in value)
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
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						else
							sb.Append(c);
						break;
				}
			}
			return sb.Append('"').ToString();
		}
	}

	public class JSONClass : JSONNode
	{
		private Dictionary<string, JSONNode> _Items = new Dictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get
			{
				JSONNode node;
				// A missing key gives a plain null here, so reading Value or AsInt on it throws;
				// SimpleJSON instead returns a placeholder node that compares equal to null and
				// reads as empty.
				return _Items.TryGetValue(key, out node) ? node : null;
			}
		}

		internal void Add(string key, JSONNode node)
		{
			_Items[key] = node;
		}

		public override string ToString()
		{
			List<string> parts = new List<string>();
			foreach (KeyValuePair<string, JSONNode> item in _Items)
				parts.Add(Quote(item.Key) + ":" + item.Value);
			return "{" + string.Join(",", parts) + "}";
		}
	}

	public class JSONArray : JSONNode
	{
		private List<JSONNode> _Items = new List<JSONNode>();

		internal void Add(JSONNode node)
		{
			_Items.Add(node);
		}

		public override string ToString()
		{
			return "[" + string.Join(",", _Items) + "]";
		}
	}

	public class JSONData : JSONNode
	{
		private string _Value;
		private bool _IsString;

		public JSONData(string value, bool isString)
		{
			_Value = value;
			_IsString = isString;
		}

		public override string Value { get { return _Value; } }

		public override string ToString()
		{
			return _IsString ? Quote(_Value) : _Value;
		}
	}

	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			int pos = 0;
			JSONNode node = ParseValue(text, ref pos);
			SkipSpace(text, ref pos);
			if (pos != text.Length)
				throw new FormatException("JSON: unexpected text at " + pos);
			return node;
		}

		private static void SkipSpace(string s, ref int pos)
		{
			while (pos < s.Length && char.IsWhiteSpace(s[pos]))
				pos++;
		}

		private static void Expect(string s, ref int pos, char c)
		{
			SkipSpace(s, ref pos);
			if (pos >= s.Length || s[pos] != c)
				throw new FormatException("JSON: expected '" + c + "' at " + pos);
			pos++;
		}

		private static JSONNode ParseValue(string s, ref int pos)
		{
			SkipSpace(s, ref pos);
			if (pos >= s.Length)
				throw new FormatException("JSON: unexpected end");

			char c = s[pos];
			if (c == '{')
			{
				JSONClass obj = new JSONClass();
				pos++;
				SkipSpace(s, ref pos);
				if (pos < s.Length && s[pos] == '}')
				{
					pos++;
					return obj;
				}
				do
				{
					SkipSpace(s, ref pos);
					string key = ParseString(s, ref pos);
					Expect(s, ref pos, ':');
					obj.Add(key, ParseValue(s, ref pos));
					SkipSpace(s, ref pos);
				}
				while (pos < s.Length && s[pos] == ',' && ++pos > 0);
				Expect(s, ref pos, '}');
				return obj;
			}
			if (c == '[')
			{
				JSONArray array = new JSONArray();
				pos++;
				SkipSpace(s, ref pos);
				if (pos < s.Length && s[pos] == ']')
				{
					pos++;
					return array;
				}
				do
				{
					array.Add(ParseValue(s, ref pos));
					SkipSpace(s, ref pos);
				}
				while (pos < s.Length && s[pos] == ',' && ++pos > 0);
				Expect(s, ref pos, ']');
				return array;
			}
			if (c == '"')
				return new JSONData(ParseString(s, ref pos), true);

			int start = pos;
			while (pos < s.Length && "{}[],: \t\r\n\"".IndexOf(s[pos]) < 0)
				pos++;
			string literal = s.Substring(start, pos - start);
			double number;
			if (literal != "true" && literal != "false" && literal != "null"
				&& !double.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				throw new FormatException("JSON: bad value '" + literal + "' at " + start);
			return new JSONData(literal, false);
		}

		private static string ParseString(string s, ref int pos)
		{
			if (pos >= s.Length || s[pos] != '"')
				throw new FormatException("JSON: expected string at " + pos);
			pos++;
			StringBuilder sb = new StringBuilder();
			while (pos < s.Length && s[pos] != '"')
			{
				char c = s[pos++];
				if (c != '\\')
				{
					sb.Append(c);
					continue;
				}
				char e = s[pos++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u': sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber)); pos += 4; break;
					default: sb.Append(e); break;
				}
			}
			if (pos >= s.Length)
				throw new FormatException("JSON: unterminated string");
			pos++;
			return sb.ToString();
		}
	}
}
