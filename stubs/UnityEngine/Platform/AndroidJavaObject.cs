// Stand-in of UnityEngine.AndroidJavaObject: the Android side; each call is logged ("class.method(args)") and answers a default, or another stand-in object.
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        // The Java expression this object stands for: a class name, or the call that returned it.
        internal readonly string label;
        private bool disposed;

        public AndroidJavaObject(string className, params object[] args) : this(className, true, args) { }

        internal AndroidJavaObject(string label, bool construct, object[] args) {
            this.label = label;
            if (construct) Log(label + ".<init>(" + FormatArgs(args) + ")");
        }

        internal static void Log(string entry) {
            lock (EngineHost.AndroidLog) EngineHost.AndroidLog.Add(entry);
            Console.Error.WriteLine("[Android] " + entry);
        }

        internal static string FormatArgs(object[] args) {
            if (args == null) return "";
            return string.Join(", ", args.Select(a => a == null ? "null" : a is AndroidJavaObject ? ((AndroidJavaObject)a).label : a.ToString()));
        }

        /// <summary>
        /// Strings, numbers and booleans come back as their default (null, 0, false), while Unity
        /// returns whatever the Java side answers.
        /// </summary>
        private T Answer<T>(string call) {
            Log(call);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(call, false, null);
            if (typeof(T) == typeof(AndroidJavaClass)) return (T)(object)new AndroidJavaClass(call, false);
            return default(T);
        }

        public void Call(string methodName, params object[] args) {
            Log(label + "." + methodName + "(" + FormatArgs(args) + ")");
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args) {
            return Answer<ReturnType>(label + "." + methodName + "(" + FormatArgs(args) + ")");
        }

        public void CallStatic(string methodName, params object[] args) {
            Log(label + "." + methodName + "(" + FormatArgs(args) + ")");
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) {
            return Answer<ReturnType>(label + "." + methodName + "(" + FormatArgs(args) + ")");
        }

        public FieldType Get<FieldType>(string fieldName) { return Answer<FieldType>(label + "." + fieldName); }
        public FieldType GetStatic<FieldType>(string fieldName) { return Answer<FieldType>(label + "." + fieldName); }
        public void Set<FieldType>(string fieldName, FieldType val) { Log(label + "." + fieldName + " = " + FormatArgs(new object[] { val })); }
        public void SetStatic<FieldType>(string fieldName, FieldType val) { Log(label + "." + fieldName + " = " + FormatArgs(new object[] { val })); }

        /// <summary>
        /// Only marks the object, while Unity releases the Java reference it holds.
        /// </summary>
        public void Dispose() { disposed = true; }

        public override string ToString() { return label + (disposed ? " (disposed)" : ""); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, false, null) { }

        internal AndroidJavaClass(string label, bool construct) : base(label, construct, null) { }
    }
}
