/*
 * Json.NET converter that reads a JSON object into a Unity WWWForm, one form field per property;
 * writing is not supported.
 */
using UnityEngine;

using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GalvaRio.Network
{
    public class JsonToWWWFormConverter : JsonConverter
    {
        public JsonToWWWFormConverter() : base()
        { }

        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(WWWForm))
            {
                return true;
            }
            return false;
        }

        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Arrays become repeated "name[]" fields, e.g. {"ids":[1,"a"],"n":"x"} gives ids[]=1,
        /// ids[]=a and n=x. Array elements are compact JSON with surrounding quotes trimmed; other
        /// values use JToken.ToString, so a nested object is sent as its JSON text.
        /// </summary>
        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            WWWForm ret = new WWWForm();
            JToken token = JToken.ReadFrom(reader);
            foreach (JProperty prop in token)
            {
                if (prop.Value.Type == JTokenType.Array)
                {
                    JArray arr = (JArray)prop.Value;
                    foreach (JToken element in arr)
                    {
                        ret.AddField(prop.Name + "[]",element.ToString(Formatting.None).Trim('\"'));
                    }
                }
                else
                {
                    ret.AddField(prop.Name, prop.Value.ToString());
                }    
            }

            return ret;
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
        {
            return;
        }

    }
}
