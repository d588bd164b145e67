// Stand-in for the Unity engine: Animator (parameters as state).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        public void SetBool(string name, bool value) { m_Params[name] = value; }
        public void SetFloat(string name, float value) { m_Params[name] = value; }
    }
}
