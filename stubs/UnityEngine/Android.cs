// Stand-in for UnityEngine's Android bridge (AndroidJavaClass): there is no Java side here, so calls
// reach nothing and give back default values.
using System;

namespace UnityEngine
{
    public class AndroidJavaClass : IDisposable
    {
        public AndroidJavaClass(string className) { }
        public void CallStatic(string methodName, params object[] args) { }
        public void Dispose() { }
    }
}
