// Stand-in of UnityEngine.Microphone: one device that records silence; the position follows the virtual clock.
using System;

namespace UnityEngine
{
    public sealed class Microphone
    {
        private const string DeviceName = "Android audio input";

        private static AudioClip clip;
        private static bool recording;
        private static bool looping;
        private static float startTime;

        public static string[] devices { get { return new string[] { DeviceName }; } }

        private static bool IsDevice(string deviceName) {
            return string.IsNullOrEmpty(deviceName) || deviceName == DeviceName;
        }

        // A clip of lengthSec seconds filled with zeros; recording starts now (virtual time).
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) {
            if (!IsDevice(deviceName)) {
                Debug.LogError("Microphone.Start: no such device: " + deviceName);
                return null;
            }
            if (lengthSec <= 0) throw new ArgumentException("Length of recording must be greater than zero seconds");
            if (frequency <= 0) frequency = AudioSettings.outputSampleRate;
            clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            recording = true;
            looping = loop;
            startTime = Time.time;
            return clip;
        }

        private static int Elapsed() {
            return (int)((Time.time - startTime) * clip.frequency);
        }

        public static bool IsRecording(string deviceName) {
            if (!IsDevice(deviceName) || !recording) return false;
            if (!looping && Elapsed() >= clip.samples) recording = false;
            return recording;
        }

        public static int GetPosition(string deviceName) {
            if (!IsRecording(deviceName)) return 0;
            int elapsed = Elapsed();
            return looping ? elapsed % clip.samples : Math.Min(elapsed, clip.samples);
        }

        public static void End(string deviceName) {
            if (IsDevice(deviceName)) recording = false;
        }

        /// <summary>
        /// Always gives 0 and 0, which Unity uses to mean that any frequency is supported, while
        /// Unity reports the device's actual range.
        /// </summary>
        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) {
            minFreq = 0;
            maxFreq = 0;
        }
    }
}
