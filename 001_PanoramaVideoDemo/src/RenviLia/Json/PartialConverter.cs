/*
 * Base of the converters here: writes a T as a JSON object holding only the members that
 * GetPropertyNames lists (public fields or properties, found by reflection) and reads such an
 * object back into a new T. T may be a struct (Vector3) or a class (RectOffset).
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenviLia.Json
{
    public abstract class PartialConverter<T> : JsonConverter
    {
        protected abstract string[] GetPropertyNames();

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(T) || Nullable.GetUnderlyingType(objectType) == typeof(T);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            foreach (string name in GetPropertyNames())
            {
                writer.WritePropertyName(name);
                FieldInfo field = typeof(T).GetField(name);
                serializer.Serialize(writer, field != null ? field.GetValue(value) : typeof(T).GetProperty(name).GetValue(value, null));
            }
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            JObject jObject = JObject.Load(reader);
            // a boxed struct is filled in place by reflection
            object result = Activator.CreateInstance(typeof(T));
            foreach (string name in GetPropertyNames())
            {
                JToken token;
                if (!jObject.TryGetValue(name, out token))
                    continue;

                FieldInfo field = typeof(T).GetField(name);
                if (field != null)
                {
                    field.SetValue(result, token.ToObject(field.FieldType, serializer));
                }
                else
                {
                    PropertyInfo property = typeof(T).GetProperty(name);
                    property.SetValue(result, token.ToObject(property.PropertyType, serializer), null);
                }
            }
            return result;
        }
    }
}
