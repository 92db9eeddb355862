using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the app's voices and sounds on one AudioSource: local clips (Resources) and server or file audio (WWW).
/// A new audio replaces the one playing; the end callback runs once, when its audio plays to the end
/// (a missing clip ends at once). Stopping or replacing an audio drops its callback.
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager> {

    // Run when the current audio ends (callers may clear it to cancel).
    public Action CallBack;

    private AudioSource source;
    // an audio was started and has not ended or been stopped (paused counts as in play)
    private bool inPlay;
    private bool paused;
    // each play gets a number, so a server audio still loading is dropped once another play starts
    private int playId;

    public override void Awake() {
        base.Awake();
        Source();
    }

    private AudioSource Source() {
        if (source == null) {
            source = GetComponent<AudioSource>();
            if (source == null) {
                source = gameObject.AddComponent<AudioSource>();
            }
            source.playOnAwake = false;
        }
        return source;
    }

    void Update() {
        if (inPlay && !paused && !Source().isPlaying) {
            inPlay = false;
            Action end = CallBack;
            CallBack = null;
            if (end != null) {
                end();
            }
        }
    }

    /// <summary>
    /// Plays the clip at Resources path (e.g. "Audio/net1"), looping if asked; no end callback.
    /// </summary>
    public void LocalAudio(string path, bool loop = false) {
        PlayClip(Resources.Load<AudioClip>(path), loop, null, path);
    }

    /// <summary>
    /// Plays the clip at Resources path once and calls onEnd when it has played to the end.
    /// </summary>
    public void LocalAudioCallBack(string path, Action onEnd = null) {
        PlayClip(Resources.Load<AudioClip>(path), false, onEnd, path);
    }

    /// <summary>
    /// Downloads the audio at url (http or file://) and plays it once. onPlay runs as it starts playing, or,
    /// with callAtEnd, when it has played to the end. A failed download plays nothing and calls nothing.
    /// </summary>
    public void ServerAudio(string url, Action onPlay, bool callAtEnd = false) {
        Stop();
        StartCoroutine(LoadServerAudio(url, onPlay, callAtEnd, playId));
    }

    private IEnumerator LoadServerAudio(string url, Action onPlay, bool callAtEnd, int id) {
        WWW www = new WWW(url);
        yield return www;
        if (id != playId) { //another audio started meanwhile
            www.Dispose();
            yield break;
        }
        if (!string.IsNullOrEmpty(www.error)) {
            DebugLogManager.DebugInfo("ServerAudio url=" + url + " error=" + www.error);
            www.Dispose();
            yield break;
        }
        AudioClip clip = www.GetAudioClip(false);
        www.Dispose();
        PlayClip(clip, false, callAtEnd ? onPlay : null, url);
        if (!callAtEnd && onPlay != null) {
            onPlay();
        }
    }

    private void PlayClip(AudioClip clip, bool loop, Action onEnd, string what) {
        Stop();
        if (clip == null) {
            DebugLogManager.DebugInfo("AudioManager: no audio at " + what);
        }
        AudioSource s = Source();
        s.clip = clip;
        s.loop = loop;
        s.Play();
        CallBack = onEnd;
        inPlay = true;
    }

    // stops what plays or loads, dropping its callback
    private void Stop() {
        playId++;
        CallBack = null;
        inPlay = false;
        paused = false;
        Source().Stop();
    }

    public void PauseAudio() {
        if (inPlay && !paused) {
            paused = true;
            Source().Pause();
        }
    }

    public void ContinuPlayAudio() {
        if (inPlay && paused) {
            paused = false;
            Source().UnPause();
        }
    }

    public void StopAudio() {
        Stop();
    }

    /// <summary>
    /// Length in seconds of the current clip (0 when there is none).
    /// </summary>
    public float AudioLengh() {
        AudioClip clip = Source().clip;
        return clip != null ? clip.length : 0f;
    }

    /// <summary>
    /// Whether an audio is in play: started and not yet ended or stopped (a paused one counts).
    /// </summary>
    public bool GetAudioPlay() {
        return inPlay && (paused || Source().isPlaying);
    }

    /// <summary>
    /// Whether the audio is sounding now (not paused, not ended).
    /// </summary>
    public bool IsPlaying() {
        return inPlay && !paused && Source().isPlaying;
    }

    /// <summary>
    /// The name of the current clip (the file name without extension, e.g. "pleasePage").
    /// </summary>
    public string GetPlayName() {
        AudioClip clip = Source().clip;
        return clip != null ? clip.name : string.Empty;
    }
}
