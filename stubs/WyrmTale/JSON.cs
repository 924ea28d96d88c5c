// Stands in for WyrmTale's JSON class: a field map written to and read from JSON text with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace WyrmTale
{
	public class JSON
	{
		public Dictionary<string, object> fields = new Dictionary<string, object>();

		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

		public object this[string fieldName]
		{
			get { object v; return fields.TryGetValue(fieldName, out v) ? v : null; }
			set { fields[fieldName] = value; }
		}

		public string serialized
		{
			get
			{
				var stream = new MemoryStream();
				using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) Write(writer, this);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
			set
			{
				var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
				using (var doc = JsonDocument.Parse(value, options)) fields = (Read(doc.RootElement) as JSON ?? new JSON()).fields;
			}
		}

		public string ToString(string fieldName)
		{
			object v;
			if (!fields.TryGetValue(fieldName, out v)) return "";
			return Str(v);
		}

		public int ToInt(string fieldName) { return unchecked((int)Long(this[fieldName])); }
		public long ToLong(string fieldName) { return Long(this[fieldName]); }
		public long ToInt64(string fieldName) { return Long(this[fieldName]); }
		public float ToFloat(string fieldName) { return (float)Double(this[fieldName]); }

		public bool ToBoolean(string fieldName)
		{
			object v = this[fieldName];
			bool b;
			if (v is bool) return (bool)v;
			if (v is string && bool.TryParse((string)v, out b)) return b;
			return Double(v) != 0;
		}

		public JSON ToJSON(string fieldName) { return AsJSON(this[fieldName]) ?? new JSON(); }

		public T[] ToArray<T>(string fieldName)
		{
			object v = this[fieldName];
			if (v is T[]) return (T[])v;
			var list = new List<T>();
			if (v is IEnumerable && !(v is string))
				foreach (object o in (IEnumerable)v) list.Add(To<T>(o));
			return list.ToArray();
		}

		static T To<T>(object o)
		{
			if (o is T) return (T)o;
			if (typeof(T) == typeof(JSON)) return (T)(object)AsJSON(o);
			if (typeof(T) == typeof(string)) return (T)(object)Str(o);
			return (T)Convert.ChangeType(o, typeof(T), Inv);
		}

		static string Str(object v)
		{
			if (v == null) return null;
			if (v is JSON) return ((JSON)v).serialized;
			return v is IFormattable ? ((IFormattable)v).ToString(null, Inv) : v.ToString();
		}

		static double Double(object v)
		{
			double d;
			if (v == null) return 0;
			if (v is string) return double.TryParse((string)v, NumberStyles.Float, Inv, out d) ? d : 0;
			return v is IConvertible ? Convert.ToDouble(v, Inv) : 0;
		}

		static long Long(object v)
		{
			long l;
			if (v is string && long.TryParse((string)v, NumberStyles.Integer, Inv, out l)) return l;
			if (v is IConvertible && !(v is string || v is float || v is double || v is decimal)) return Convert.ToInt64(v, Inv);
			return (long)Double(v);
		}

		// A game model stored as a field is written through its own conversion operator to JSON.
		static JSON AsJSON(object v)
		{
			if (v == null || v is JSON) return (JSON)v;
			MethodInfo op = v.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == typeof(JSON) && m.GetParameters()[0].ParameterType == v.GetType());
			return op == null ? null : (JSON)op.Invoke(null, new[] { v });
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					var json = new JSON();
					foreach (var p in e.EnumerateObject()) json.fields[p.Name] = Read(p.Value);
					return json;
				case JsonValueKind.Array: return e.EnumerateArray().Select(Read).ToArray();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		static void Write(Utf8JsonWriter w, object v)
		{
			if (v == null) w.WriteNullValue();
			else if (v is JSON)
			{
				w.WriteStartObject();
				foreach (var f in ((JSON)v).fields) { w.WritePropertyName(f.Key); Write(w, f.Value); }
				w.WriteEndObject();
			}
			else if (v is string) w.WriteStringValue((string)v);
			else if (v is bool) w.WriteBooleanValue((bool)v);
			else if (v is IEnumerable)
			{
				w.WriteStartArray();
				foreach (object o in (IEnumerable)v) Write(w, o);
				w.WriteEndArray();
			}
			else if (v is float || v is double || v is decimal)
			{
				double d = Convert.ToDouble(v, Inv);
				if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteStringValue(d.ToString(Inv));
				else if (v is float) w.WriteNumberValue((float)v);
				else w.WriteNumberValue(d);
			}
			else if (v is IConvertible) w.WriteNumberValue(Convert.ToInt64(v, Inv));
			else if (AsJSON(v) != null) Write(w, AsJSON(v));
			else w.WriteStringValue(v.ToString());
		}
	}
}
