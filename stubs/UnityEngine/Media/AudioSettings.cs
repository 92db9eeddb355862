// Stand-in of UnityEngine.AudioSettings: the device's audio output rate.
namespace UnityEngine
{
    public sealed class AudioSettings
    {
        public static int outputSampleRate { get { return 44100; } }
    }
}
