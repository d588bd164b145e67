// Stand-in for the Unity engine (package com.unity.modules.unitywebrequest): WWWForm (the fields it is given).
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
    }
}
