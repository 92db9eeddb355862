// Stand-in of two engine namespaces the app only imports (nothing in them is used): each holds one type so the
// `using` lines compile.
namespace UnityEngine.Rendering {
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.Assertions {
    public static class Assert {
        public static void IsTrue(bool condition) {
            if (!condition) throw new System.Exception("Assertion failed");
        }
    }
}
