// Stand-in for the Unity engine (not Unity's code): AndroidJavaObject and AndroidJavaClass. There is no Java VM
// here: making an object and every call, field read or static call logs what was asked and returns the
// default value of the asked type (null for objects and strings). Nothing throws.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
            Log("new " + className);
        }
        protected AndroidJavaObject(string className, bool isClass)
        {
            _className = className;
            Log("class " + className);
        }

        static void Log(string what) { Debug.Log("[AndroidJava] no Java VM: " + what); }

        public void Call(string methodName, params object[] args) { Log(_className + "." + methodName + "()"); }
        public T Call<T>(string methodName, params object[] args) { Log(_className + "." + methodName + "()"); return default; }
        public void CallStatic(string methodName, params object[] args) { Log(_className + "." + methodName + "() static"); }
        public T CallStatic<T>(string methodName, params object[] args) { Log(_className + "." + methodName + "() static"); return default; }
        public T Get<T>(string fieldName) { Log(_className + "." + fieldName); return default; }
        public T GetStatic<T>(string fieldName) { Log(_className + "." + fieldName + " static"); return default; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
