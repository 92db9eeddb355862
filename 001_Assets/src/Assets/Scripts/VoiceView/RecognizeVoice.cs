using System;
using UnityEngine;

// The bridge to the phone's speech engine: recording, scoring and playback on the Android side;
// the engine's answers come back to this object ("RecognizeVoice") and go on to callback(status, text):
// OnScore(score) gives status 0 with the score, OnPlayEnd() status 1 once the recording has played back.
public class RecognizeVoice : MonoBehaviour {

    // the Android side of the speech engine (static methods)
    private const string EngineClass = "cn.voidar.plugin.edu.RecognizeVoice";

    private static RecognizeVoice instance;

    // The engine's answer object: the one in the scene, else a new one kept across scenes (the engine answers by name).
    public static RecognizeVoice Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<RecognizeVoice>();
                if (instance == null) {
                    GameObject go = new GameObject("RecognizeVoice");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<RecognizeVoice>();
                }
            }
            return instance;
        }
    }

    public Action<int, string> callback;

    private AndroidJavaClass engine;

    private void CallEngine(string method, params object[] args) {
        if (engine == null) {
            engine = new AndroidJavaClass(EngineClass);
        }
        engine.CallStatic(method, args);
    }

    // The microphone permission (asked again after each scoring, as the callers do).
    public void GetAudioPermission() {
        CallEngine("GetAudioPermission");
    }

    // Records and scores the answer (type, expected text, rate); the score comes back through OnScore.
    public void StarRecord(int type, string answer, float rate) {
        CallEngine("StarRecord", type, answer, rate, gameObject.name);
    }

    // Stops the recording: the engine scores what it heard.
    public void StopRrecord() {
        CallEngine("StopRrecord");
    }

    // Plays the last recording back.
    public void StartPlay() {
        CallEngine("StartPlay");
    }

    public void StopPlay() {
        CallEngine("StopPlay");
    }

    // Keeps the last recording under this name (a dubbing page: "<book>_<page>").
    public void GetAudioName(string name) {
        CallEngine("GetAudioName", name);
    }

    // Asks for the folder of the dubbing's recordings: the engine answers DubbingAudioManager.GetAudioPath(folder).
    public void NeedAudioPath() {
        CallEngine("NeedAudioPath");
    }

    // Reads the text aloud; the engine answers the scanner's SpeakCallBack when done.
    public void SpeakBook(string text) {
        CallEngine("SpeakBook", text);
    }

    // The engine's answer: the recording's score.
    public void OnScore(string score) {
        if (callback != null) {
            callback(0, score);
        }
    }

    // The engine's answer: the recording has played back (text: what it heard, if any).
    public void OnPlayEnd(string text) {
        if (callback != null) {
            callback(1, text ?? string.Empty);
        }
    }
}
