/*
 * Sends one JSON request (method as text, body with Content-Type application/json) when it is
 * constructed, and hands the answer parsed as T to the success callback; T = string gives the raw
 * text.
 */
using System;
using System.Text;

namespace GalvaRio.Network
{
    public class BaseJsonCommunication<T> : DataLoaderGeneral<T> where T : class
    {
        public BaseJsonCommunication(string _url, string _method, string _jsonBody,
            Action<T> _successCallBack, Action<string> _errorCallback, bool _isAsync)
            : base(_url, _method, string.IsNullOrEmpty(_jsonBody) ? null : Encoding.UTF8.GetBytes(_jsonBody), "application/json",
                  _successCallBack, _errorCallback, (data) => DataLoader.ConvertData<T>(data, _url))
        {
        }
    }
}
