// Part of the app bundle's stand-in: how the console shows a message's arguments and answers
// (Foundation objects as JSON) and how it reads the arguments typed for a user action.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Host
{
	static class Format
	{
		/// <summary>The selector with its arguments set after each of its parts: "mobile: 0 didChangeName: \"Pixel\"".</summary>
		public static string Message (string selector, object [] args)
		{
			string [] parts = selector.Split (new [] { ':' }, StringSplitOptions.RemoveEmptyEntries);
			if (args.Length == 0)
				return selector;
			StringBuilder s = new StringBuilder ();
			for (int i = 0; i < args.Length; i++) {
				if (i > 0)
					s.Append (' ');
				s.Append (i < parts.Length ? parts [i] : string.Empty).Append (": ").Append (Value (args [i]));
			}
			return s.ToString ();
		}

		/// <summary>A raw message value: an object handle as JSON (nil for none), a number or bool as written.</summary>
		public static string Value (object value)
		{
			if (value is IntPtr)
				return Json (Runtime.GetNSObject ((IntPtr) value)).ToString (Formatting.None);
			if (value is bool)
				return (bool) value ? "YES" : "NO";
			return Convert.ToString (value, CultureInfo.InvariantCulture);
		}

		static JToken Json (NSObject o)
		{
			if (o == null)
				return JValue.CreateNull ();
			if (o is NSString)
				return new JValue (o.ToString ());
			if (o is NSNumber) {
				string number = ((NSNumber) o).StringValue;
				return number == "True" || number == "False" ? new JValue (number == "True") : (JToken) new JRaw (number);
			}
			if (o is NSDictionary) {
				NSDictionary d = (NSDictionary) o;
				JObject j = new JObject ();
				foreach (NSObject key in d.Keys)
					j [key.ToString ()] = Json (d.ObjectForKey (key));
				return j;
			}
			if (o is NSArray) {
				NSArray a = (NSArray) o;
				JArray j = new JArray ();
				for (uint i = 0; i < a.Count; i++)
					j.Add (Json (Runtime.GetNSObject (a.ValueAt (i))));
				return j;
			}
			return new JValue ("<" + new Class (o.ClassHandle).Name + ">");
		}

		/// <summary>
		/// Splits the typed arguments: a JSON object, array or string is one argument, whatever
		/// else runs to the next space.
		/// </summary>
		public static List<string> Split (string text)
		{
			List<string> tokens = new List<string> ();
			int i = 0;
			while (i < text.Length) {
				if (char.IsWhiteSpace (text [i])) {
					i++;
					continue;
				}
				int start = i, depth = 0;
				bool quoted = false;
				if ("{[\"".IndexOf (text [i]) >= 0) {
					for (; i < text.Length; i++) {
						char c = text [i];
						if (quoted) {
							if (c == '\\')
								i++;
							else if (c == '"')
								quoted = false;
						} else if (c == '"')
							quoted = true;
						else if (c == '{' || c == '[')
							depth++;
						else if (c == '}' || c == ']')
							depth--;
						if (!quoted && depth == 0) {
							i++;
							break;
						}
					}
				} else {
					while (i < text.Length && !char.IsWhiteSpace (text [i]))
						i++;
				}
				tokens.Add (text.Substring (start, i - start));
			}
			return tokens;
		}

		/// <summary>
		/// The message value of a typed argument for a parameter of <paramref name="type"/>: a
		/// number, an enum member's number or name, a bool, or a Foundation object made from the
		/// text or the JSON.
		/// </summary>
		public static object Argument (string token, Type type)
		{
			if (type.IsEnum)
				return Convert.ToInt32 (Enum.Parse (type, token, true), CultureInfo.InvariantCulture);
			if (type == typeof (bool)) {
				switch (token.ToLowerInvariant ()) {
				case "yes": case "true": case "1":
					return true;
				case "no": case "false": case "0":
					return false;
				}
				throw new FormatException ("\"" + token + "\" is no bool (YES or NO)");
			}
			if (type.IsPrimitive)
				return Convert.ChangeType (token, type, CultureInfo.InvariantCulture);
			JToken json = null;
			if (token.StartsWith ("{") || token.StartsWith ("[") || token.StartsWith ("\""))
				json = JToken.Parse (token);
			if (type == typeof (string) || type == typeof (NSString))
				return new NSString (json == null ? token : json.Value<string> ()).Handle;
			if (json == null)
				throw new FormatException ("a " + type.Name + " is written as JSON");
			NSObject value = Foundation (json);
			if (!type.IsInstanceOfType (value))
				throw new FormatException ("a " + type.Name + " is written as " + (type == typeof (NSDictionary) ? "a JSON object" : "a JSON array"));
			return value.Handle;
		}

		static NSObject Foundation (JToken json)
		{
			switch (json.Type) {
			case JTokenType.Object:
				List<object> keys = new List<object> (), values = new List<object> ();
				foreach (JProperty p in ((JObject) json).Properties ()) {
					keys.Add (p.Name);
					values.Add (Foundation (p.Value));
				}
				return NSDictionary.FromObjectsAndKeys (values.ToArray (), keys.ToArray ());
			case JTokenType.Array:
				NSMutableArray array = new NSMutableArray ();
				foreach (JToken item in (JArray) json)
					array.Add (Foundation (item));
				return array;
			case JTokenType.Integer:
				return NSObject.FromObject (json.Value<long> ());
			case JTokenType.Float:
				return NSObject.FromObject (json.Value<double> ());
			case JTokenType.Boolean:
				return NSObject.FromObject (json.Value<bool> ());
			case JTokenType.String:
				return new NSString (json.Value<string> ());
			}
			throw new FormatException ("JSON " + json.Type + " has no Foundation value");
		}
	}
}
