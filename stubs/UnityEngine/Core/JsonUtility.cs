// Stand-in for UnityEngine.JsonUtility (Unity engine), over System.Text.Json: the serialized fields
// (public or [SerializeField]) of [Serializable] classes, enums as numbers, null strings as "".
// Nested ScriptableObjects (as in the data assets under Resources) are written as objects and read
// back into new instances made with ScriptableObject.CreateInstance.
using System;
using System.Collections;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            return Write(obj, 0).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            if (typeof(Object).IsAssignableFrom(typeof(T)))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
            }
            object result = Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, result);
            return (T)result;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonNode node;
            try
            {
                node = JsonNode.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            // A top-level array or bare value is ignored here, leaving the target unchanged. Unity
            // throws an ArgumentException because the JSON must represent an object.
            if (node is JsonObject fields)
            {
                Fill(objectToOverwrite, fields, 0);
            }
        }

        private static JsonObject Write(object obj, int depth)
        {
            var json = new JsonObject();
            foreach (var field in Serialization.Fields(obj.GetType(), false))
            {
                json[field.Name] = WriteValue(field.GetValue(obj), field.FieldType, depth + 1);
            }
            return json;
        }

        private static JsonNode WriteValue(object value, Type type, int depth)
        {
            if (type.IsEnum)
            {
                return JsonValue.Create(Convert.ToInt64(value));
            }
            if (type.IsPrimitive)
            {
                return JsonSerializer.SerializeToNode(value, type);
            }
            if (type == typeof(string))
            {
                return JsonValue.Create((string)value ?? string.Empty);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return value is ScriptableObject asset && !Object.IsNull(asset) && depth < Serialization.MaxDepth ? Write(asset, depth) : null;
            }
            var element = Serialization.ElementType(type);
            if (element != null)
            {
                var array = new JsonArray();
                if (value != null && depth < Serialization.MaxDepth)
                {
                    foreach (var item in (IEnumerable)value)
                    {
                        array.Add(WriteValue(item, element, depth + 1));
                    }
                }
                return array;
            }
            if (depth >= Serialization.MaxDepth)
            {
                return null;
            }
            return Write(value ?? Activator.CreateInstance(type, true), depth);
        }

        private static void Fill(object target, JsonObject json, int depth)
        {
            foreach (var field in Serialization.Fields(target.GetType(), false))
            {
                if (json.TryGetPropertyValue(field.Name, out var node))
                {
                    field.SetValue(target, ReadValue(node, field.FieldType, field.GetValue(target), depth + 1));
                }
            }
        }

        private static object ReadValue(JsonNode node, Type type, object existing, int depth)
        {
            if (node == null || depth > Serialization.MaxDepth)
            {
                return type.IsValueType ? existing ?? Activator.CreateInstance(type) : null;
            }
            if (node is JsonValue value)
            {
                var e = value.GetValue<JsonElement>();
                if (type == typeof(string))
                {
                    return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
                }
                if (type == typeof(bool))
                {
                    return e.GetBoolean();
                }
                if (type.IsEnum)
                {
                    return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt64());
                }
                if (type == typeof(float) || type == typeof(double))
                {
                    return Convert.ChangeType(e.GetDouble(), type);
                }
                if (type.IsPrimitive)
                {
                    return Convert.ChangeType(e.TryGetInt64(out var whole) ? whole : (long)e.GetDouble(), type);
                }
                return existing;
            }
            var element = Serialization.ElementType(type);
            if (element != null && node is JsonArray items)
            {
                var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(element));
                foreach (var item in items)
                {
                    list.Add(ReadValue(item, element, null, depth + 1));
                }
                if (!type.IsArray)
                {
                    return list;
                }
                var array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (node is JsonObject fields)
            {
                if (typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    var asset = ScriptableObject.CreateInstance(type);
                    Fill(asset, fields, depth);
                    return asset;
                }
                if (!typeof(Object).IsAssignableFrom(type))
                {
                    var target = existing ?? Activator.CreateInstance(type, true);
                    Fill(target, fields, depth);
                    return target;
                }
            }
            return existing;
        }
    }
}
