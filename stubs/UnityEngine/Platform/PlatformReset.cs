// Stand-in helper: on EngineHost.Reset, the device parts drop their state (network back on, no opened URLs, microphone off, PlayerPrefs re-read from its file).
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class PlatformReset
    {
        // Subscribes when the engine assembly loads, before any Reset can run.
#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Register() {
#pragma warning restore CA2255
            EngineHost.OnReset += () => {
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                Application.ClearOpenedURLs();
                Microphone.End(null);
                PlayerPrefs.Reload();
            };
        }
    }
}
