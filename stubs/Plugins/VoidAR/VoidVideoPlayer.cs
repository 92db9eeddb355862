// Stand-in of the VoidAR SDK's VoidVideoPlayer: a native video player that decodes nothing; the host tells it when the video is ready and when it ends.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays `url` (Play, or by itself when playOnAwake). No decoder runs here: a player waits in Preparing until the host
/// (a test, the Player) calls Prepared(width, height, durationMs), which dispatches READY with a texture of that size;
/// the position then runs on the virtual clock and END is dispatched at the duration (or when the host calls Ended()).
/// </summary>
public class VoidVideoPlayer : VoidAREventBehaviour
{
    public enum State { Idle, Preparing, Playing, Paused, Ended }

    private static readonly List<VoidVideoPlayer> live = new List<VoidVideoPlayer>();

    private string mUrl;
    private bool started;
    private double position;     // ms

    public VoidVideoPlayer() { live.Add(this); }

    public static IList<VoidVideoPlayer> Players { get { live.RemoveAll(p => p == null); return live.AsReadOnly(); } }

    public State state { get; private set; }
    public bool playOnAwake { get; set; }
    public Texture2D texture { get; private set; }
    public int videoWidth { get; private set; }
    public int videoHeight { get; private set; }
    public long duration { get; private set; }
    public long seek { get { return (long)position; } }
    public bool isPlaying { get { return state == State.Playing; } }
    public string PreparedUrl { get; private set; }

    public string url {
        get { return mUrl; }
        set {
            mUrl = value;
            if (started && playOnAwake) Play();
        }
    }

    void Start()
    {
        started = true;
        if (playOnAwake && !string.IsNullOrEmpty(mUrl)) Play();
    }

    void Update()
    {
        if (state != State.Playing) return;
        position += Time.deltaTime * 1000.0;
        if (duration > 0 && position >= duration) Ended();
    }

    void OnDestroy() { live.Remove(this); }

    public void Play()
    {
        if (string.IsNullOrEmpty(mUrl)) return;
        if (state == State.Paused && PreparedUrl == mUrl) { state = State.Playing; return; }
        if ((state == State.Playing || state == State.Preparing) && PreparedUrl == mUrl) return;
        PreparedUrl = mUrl;
        position = 0;
        state = State.Preparing;
    }

    public void Pause() { if (state == State.Playing) state = State.Paused; }

    public void Stop()
    {
        state = State.Idle;
        position = 0;
    }

    /// <summary>Moves the position to this many seconds.</summary>
    public void SeekTo(float seconds)
    {
        position = System.Math.Max(0, seconds * 1000.0);
        if (duration > 0 && position > duration) position = duration;
    }

    /// <summary>Host hook: the video is prepared (its size, its length in ms, 0 if unknown): READY, then it plays.</summary>
    public void Prepared(int width, int height, long durationMs)
    {
        if (state != State.Preparing) return;
        videoWidth = width;
        videoHeight = height;
        duration = durationMs;
        texture = new Texture2D(width, height);
        state = State.Playing;
        DispatchEvent(VoidAREvent.READY, PreparedUrl);
    }

    /// <summary>Host hook: the video played to its end: END.</summary>
    public void Ended()
    {
        if (state != State.Playing && state != State.Paused) return;
        if (duration > 0) position = duration;
        state = State.Ended;
        DispatchEvent(VoidAREvent.END, PreparedUrl);
    }

    /// <summary>Host hook: every player waiting for its video gets it prepared; returns how many.</summary>
    public static int SimulateReady(int width, int height, long durationMs)
    {
        int n = 0;
        foreach (VoidVideoPlayer p in new List<VoidVideoPlayer>(Players)) if (p != null && p.state == State.Preparing) { p.Prepared(width, height, durationMs); n++; }
        return n;
    }

    /// <summary>Host hook: every playing (or paused) player reaches its end; returns how many.</summary>
    public static int SimulateEnd()
    {
        int n = 0;
        foreach (VoidVideoPlayer p in new List<VoidVideoPlayer>(Players)) if (p != null && (p.state == State.Playing || p.state == State.Paused)) { p.Ended(); n++; }
        return n;
    }

    internal static void StopAll()
    {
        foreach (VoidVideoPlayer p in new List<VoidVideoPlayer>(Players)) if (p != null) p.Stop();
    }
}
