// Stand-in of UnityEngine.Caching: the asset-bundle cache used by WWW.LoadFromCacheOrDownload (kept under temporaryCachePath).
using System.IO;

namespace UnityEngine
{
    public static class Caching
    {
        public static bool ready { get { return true; } }

        internal static string Folder {
            get {
                string dir = Path.Combine(Application.temporaryCachePath, "bundles");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// Always true here, while Unity returns false while a cached bundle is still in use.
        /// </summary>
        public static bool ClearCache() {
            string dir = Folder;
            foreach (string f in Directory.GetFiles(dir)) File.Delete(f);
            return true;
        }
    }
}
