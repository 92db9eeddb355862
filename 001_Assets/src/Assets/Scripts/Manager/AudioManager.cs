using System;
using UnityEngine;

// Plays the app's voices and sounds: local clips and server audio, with end callbacks.
public class AudioManager : SingletonMonoBehaviour<AudioManager> {

    // Run when the current audio ends.
    public Action CallBack;

    public void LocalAudio(string path, bool loop = false) {
        throw new NotImplementedException("see issue 3");
    }

    public void LocalAudioCallBack(string path, Action onEnd = null) {
        throw new NotImplementedException("see issue 3");
    }

    public void ServerAudio(string url, Action onEnd, bool loop = false) {
        throw new NotImplementedException("see issue 3");
    }

    public void PauseAudio() {
        throw new NotImplementedException("see issue 3");
    }

    public void ContinuPlayAudio() {
        throw new NotImplementedException("see issue 3");
    }

    public void StopAudio() {
        throw new NotImplementedException("see issue 3");
    }

    // Length in seconds of the current clip.
    public float AudioLengh() {
        throw new NotImplementedException("see issue 3");
    }

    public bool GetAudioPlay() {
        throw new NotImplementedException("see issue 3");
    }

    public bool IsPlaying() {
        throw new NotImplementedException("see issue 3");
    }

    public string GetPlayName() {
        throw new NotImplementedException("see issue 3");
    }
}
