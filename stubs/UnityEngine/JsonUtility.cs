// Stand-in for the Unity engine (UnityEngine): JsonUtility on System.Text.Json, with the engine's field rules
// (see Serialization). Enums are numbers; a UnityEngine.Object field is its resource path (Resources).
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonDocumentOptions s_ReadOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip,
        };

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4 }))
                WriteObject(writer, obj, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            object target = Serialization.NewInstance(type);
            if (!string.IsNullOrEmpty(json))
                target = Read(Parse(json), type, target);
            Serialization.FillDefaults(target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
                throw new ArgumentNullException(nameof(objectToOverwrite));
            if (objectToOverwrite.GetType().IsValueType)
                throw new ArgumentException("Cannot overwrite a value type.");
            if (!string.IsNullOrEmpty(json))
                ReadFields(Parse(json) as JsonObject, objectToOverwrite);
        }

        internal static JsonNode Parse(string json)
        {
            try
            {
                return JsonNode.Parse(json, null, s_ReadOptions);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        // ---- reading ----

        internal static void ReadFields(JsonObject json, object target)
        {
            if (json == null)
                return;
            foreach (FieldInfo f in Serialization.Fields(target.GetType(), false))
                if (json.TryGetPropertyValue(f.Name, out JsonNode node))
                    f.SetValue(target, Read(node, f.FieldType, f.GetValue(target)));
        }

        private static object Read(JsonNode node, Type type, object current)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                string path = node is JsonValue pv && pv.TryGetValue(out string s) ? s : null;
                return string.IsNullOrEmpty(path) ? null : Resources.Load(path, type);
            }
            if (node == null)
                return type.IsValueType ? Activator.CreateInstance(type) : type == typeof(string) ? "" : current;
            if (type == typeof(string))
                return node is JsonValue sv && sv.TryGetValue(out string str) ? str : node.ToJsonString();
            if (type.IsEnum)
            {
                if (node is JsonValue ev && ev.TryGetValue(out string name))
                    return Enum.Parse(type, name);
                return Enum.ToObject(type, node.GetValue<long>());
            }
            if (type == typeof(bool))
                return node.GetValue<bool>();
            if (type.IsPrimitive)
                return Convert.ChangeType(node.GetValue<double>(), type);
            Type element = Serialization.ElementType(type);
            if (element != null)
            {
                var items = node as JsonArray ?? new JsonArray();
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++)
                        array.SetValue(Read(items[i], element, null), i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonNode item in items)
                    list.Add(Read(item, element, null));
                return list;
            }
            object target = current ?? Serialization.NewInstance(type);
            ReadFields(node as JsonObject, target);
            return target;
        }

        // ---- writing ----

        private static void WriteObject(Utf8JsonWriter writer, object obj, int depth)
        {
            writer.WriteStartObject();
            foreach (FieldInfo f in Serialization.Fields(obj.GetType(), false))
            {
                writer.WritePropertyName(f.Name);
                WriteValue(writer, f.GetValue(obj), f.FieldType, depth + 1);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            // Here a reference is written as its resource path, or as null if it has none. Unity
            // writes an object holding the referenced object's instance ID instead.
            if (typeof(Object).IsAssignableFrom(type))
            {
                string path = Resources.PathOf(value as Object);
                if (path == null)
                    writer.WriteNullValue();
                else
                    writer.WriteStringValue(path);
                return;
            }
            switch (value)
            {
                case null when type == typeof(string):
                    writer.WriteStringValue("");
                    return;
                case null when Serialization.ElementType(type) != null:
                    writer.WriteStartArray();
                    writer.WriteEndArray();
                    return;
                case null:
                    if (depth > 10)
                        writer.WriteNullValue();
                    else
                        WriteObject(writer, Serialization.NewInstance(type), depth);
                    return;
                case string s:
                    writer.WriteStringValue(s);
                    return;
                case bool b:
                    writer.WriteBooleanValue(b);
                    return;
                case Enum e:
                    writer.WriteNumberValue(Convert.ToInt64(e));
                    return;
                case float f:
                    writer.WriteNumberValue(f);
                    return;
                case double d:
                    writer.WriteNumberValue(d);
                    return;
                case char c:
                    writer.WriteNumberValue(c);
                    return;
            }
            if (type.IsPrimitive)
            {
                writer.WriteNumberValue(Convert.ToDecimal(value));
                return;
            }
            Type element = Serialization.ElementType(type);
            if (element != null)
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                    WriteValue(writer, item, element, depth + 1);
                writer.WriteEndArray();
                return;
            }
            if (depth > 10)
                writer.WriteNullValue();
            else
                WriteObject(writer, value, depth);
        }
    }
}
