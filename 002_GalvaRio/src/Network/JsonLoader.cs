/*
 * Loads a URL and converts the response bytes to T, as plain text when T is string and otherwise
 * through Json.NET. After the base completion handling, a successful load also passes the raw
 * UTF-8 text to an optional second callback.
 */
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using UnityEngine;
using UnityEngine.Networking;

namespace GalvaRio.Network
{
    public class JsonLoader<T> : DataLoaderGeneral<T> where T: class 
    {
        #region Constructor
        public JsonLoader(string _url,
           System.Action<T> _successCallBack,
            System.Action<string> _successRawCallback,
           System.Action<string> _errorCallback
            )
            : base(_url, _successCallBack, _errorCallback, ObjectConverter,true)
        {
            this.successRawCallback = _successRawCallback;
        }

        #endregion

        System.Action<string> successRawCallback;
        #region Callback

        protected override void LoadFinished()
        {
            base.LoadFinished();
            if (success && successRawCallback != null)
            {
                // The raw text is decoded from loadedByte again and, unlike the converter input,
                // is not trimmed.
                string response = Encoding.UTF8.GetString(loadedByte);
                successRawCallback(response);
            }
        }
        #endregion

        #region Static
        /// <summary>
        /// Decodes as UTF-8 and trims whitespace first; for string the trimmed text is returned as
        /// is, so a JSON string literal keeps its quotes.
        /// </summary>
        protected static T ObjectConverter(byte[] inputData)
        {
            T output = default(T);
            string inputString = Encoding.UTF8.GetString(inputData).Trim();
            if (typeof(T) == typeof(string))
            {
                output = (T)(object)inputString;
            }
            else 
            {
                output = JsonConvert.DeserializeObject<T>(inputString);
            }
            return output;
        }

        #endregion
    }

    /// <summary>
    /// String-result form with no raw callback.
    /// </summary>
    public class JsonLoader : JsonLoader<string>
    {
        public JsonLoader(string _url, System.Action<string> _successCallBack, System.Action<string> _errorCallback) :
        base(_url, _successCallBack,null, _errorCallback)
        {}     
    }
}
