// Stand-in of namespaces the app imports but uses nothing from (LitJson, ShareSDK, VoidAR_Unity, com.VoidXR..., and project namespaces whose files are absent): one placeholder type each, so the `using` lines compile.
namespace LitJson { public static class NamespacePlaceholder { } }
namespace cn.sharesdk.unity3d { public static class NamespacePlaceholder { } }
namespace VoidAR_Unity { public static class NamespacePlaceholder { } }
namespace com.VoidXR.util { public static class NamespacePlaceholder { } }
namespace com.VoidXR.Download { public static class NamespacePlaceholder { } }
namespace UILib { public static class NamespacePlaceholder { } }
namespace AssemblyCSharp { public static class NamespacePlaceholder { } }
namespace UIFramework { public static class NamespacePlaceholder { } }
namespace ConstLib { public static class NamespacePlaceholder { } }
namespace Utility { public static class NamespacePlaceholder { } }
namespace MRCore { public static class NamespacePlaceholder { } }
namespace MRCore.Toolkits { public static class NamespacePlaceholder { } }
namespace AR.DataDriven { public static class NamespacePlaceholder { } }
