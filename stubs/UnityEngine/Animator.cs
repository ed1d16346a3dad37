// Stand-in for UnityEngine.Animator (the Unity engine is not here): keeps the parameters set on
// it; no animation runs.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) { _parameters[name] = value; }
        public bool GetBool(string name) { object v; return _parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
    }
}
