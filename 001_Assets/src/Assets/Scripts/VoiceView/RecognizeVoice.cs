using System;
using UnityEngine;

// The bridge to the phone's speech engine: recording, scoring and playback on the Android side;
// the engine's answers come back to this object and go on to callback(status, text).
public class RecognizeVoice : MonoBehaviour {

    public static RecognizeVoice Instance {
        get { throw new NotImplementedException("see issue 11"); }
    }

    public Action<int, string> callback;

    public void GetAudioPermission() {
        throw new NotImplementedException("see issue 11");
    }

    // Records and scores the answer (type, expected text, rate).
    public void StarRecord(int type, string answer, float rate) {
        throw new NotImplementedException("see issue 11");
    }

    public void StopRrecord() {
        throw new NotImplementedException("see issue 11");
    }

    public void StartPlay() {
        throw new NotImplementedException("see issue 11");
    }

    public void StopPlay() {
        throw new NotImplementedException("see issue 11");
    }

    public void GetAudioName(string name) {
        throw new NotImplementedException("see issue 11");
    }

    public void NeedAudioPath() {
        throw new NotImplementedException("see issue 11");
    }

    public void SpeakBook(string text) {
        throw new NotImplementedException("see issue 11");
    }
}
