// Stand-in of UniGif (UniGifTexture, UniGif.GetTextureListCoroutine): reads a GIF's size, frames and delays, and plays blank frames of that size.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class UniGif
{
    public class GifTexture
    {
        public GifTexture(Texture2D texture2d, float delaySec) { m_texture2d = texture2d; m_delaySec = delaySec; }
        public Texture2D m_texture2d;
        public float m_delaySec;
    }

    /// <summary>
    /// Decodes a GIF's structure: the logical screen size, loop count, and each image block with its delay.
    /// Pixels are not decoded (no LZW here): every frame is a blank texture of the GIF's size.
    /// The callback gets null for data that is not a GIF.
    /// </summary>
    public static IEnumerator GetTextureListCoroutine(byte[] bytes, Action<List<GifTexture>, int, int, int> callback,
        FilterMode filterMode = FilterMode.Bilinear, TextureWrapMode wrapMode = TextureWrapMode.Clamp, bool debugLog = false)
    {
        int width, height, loopCount;
        List<float> delays = Parse(bytes, out width, out height, out loopCount);
        if (delays == null) {
            Debug.LogError("UniGif: not a GIF");
            callback(null, -1, 0, 0);
            yield break;
        }
        List<GifTexture> frames = new List<GifTexture>();
        foreach (float delay in delays) {
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGBA32, false);
            tex.filterMode = filterMode;
            tex.wrapMode = wrapMode;
            frames.Add(new GifTexture(tex, delay));
            yield return null;
        }
        callback(frames, loopCount, width, height);
    }

    // returns the frame delays (seconds), or null when the data is not a well-formed GIF
    private static List<float> Parse(byte[] b, out int width, out int height, out int loopCount)
    {
        width = height = 0;
        loopCount = 1;
        if (b == null || b.Length < 13 || b[0] != 'G' || b[1] != 'I' || b[2] != 'F') return null;
        width = b[6] | b[7] << 8;
        height = b[8] | b[9] << 8;
        int p = 13;
        if ((b[10] & 0x80) != 0) p += 3 << ((b[10] & 7) + 1);       // global colour table
        List<float> delays = new List<float>();
        float delay = 0.1f;
        while (p < b.Length) {
            byte block = b[p++];
            if (block == 0x3B) return delays;                       // trailer
            if (block == 0x21) {                                      // extension
                if (p + 1 >= b.Length) return null;
                byte label = b[p++];
                if (label == 0xF9 && p + 4 < b.Length) {
                    int d = b[p + 2] | b[p + 3] << 8;
                    delay = d > 0 ? d / 100f : 0.1f;
                } else if (label == 0xFF && p + 16 < b.Length && b[p] == 11 && b[p + 12] == 3 && b[p + 13] == 1) {
                    loopCount = b[p + 14] | b[p + 15] << 8;            // NETSCAPE2.0: 0 = forever
                }
                if (!SkipSubBlocks(b, ref p)) return null;
            } else if (block == 0x2C) {                               // image descriptor
                if (p + 9 > b.Length) return null;
                byte flags = b[p + 8];
                p += 9;
                if ((flags & 0x80) != 0) p += 3 << ((flags & 7) + 1);  // local colour table
                p++;                                                  // LZW minimum code size
                if (!SkipSubBlocks(b, ref p)) return null;
                delays.Add(delay);
                delay = 0.1f;
            } else {
                return null;
            }
        }
        return delays.Count > 0 ? delays : null;                    // truncated after some frames: keep them
    }

    private static bool SkipSubBlocks(byte[] b, ref int p)
    {
        while (p < b.Length) {
            int size = b[p++];
            if (size == 0) return true;
            p += size;
        }
        return false;
    }
}

/// <summary>Shows an animated GIF on a RawImage: loads it (from loadOnStartUrl when loadOnStart), then loops its frames.</summary>
public class UniGifTexture : MonoBehaviour
{
    public RawImage rawImage;
    public bool loadOnStart;
    public string loadOnStartUrl;
    public FilterMode filterMode = FilterMode.Bilinear;
    public TextureWrapMode wrapMode = TextureWrapMode.Clamp;

    public enum State { None, Loading, Ready, Playing, Pause }

    private List<UniGif.GifTexture> gifTextureList;
    private int loopCount;
    private int frame;
    private float frameTime;
    private int loopsDone;

    public State nowState { get; private set; }
    public int width { get; private set; }
    public int height { get; private set; }
    public int FrameCount { get { return gifTextureList == null ? 0 : gifTextureList.Count; } }
    public int CurrentFrame { get { return frame; } }

    void Start()
    {
        if (rawImage == null) rawImage = GetComponent<RawImage>();
        if (loadOnStart) SetGifFromUrl(loadOnStartUrl);
    }

    public void SetGifFromUrl(string url, bool autoPlay = true)
    {
        StartCoroutine(SetGifFromUrlCoroutine(url, autoPlay));
    }

    public IEnumerator SetGifFromUrlCoroutine(string url, bool autoPlay = true)
    {
        if (string.IsNullOrEmpty(url)) {
            Debug.LogError("URL is nothing.");
            yield break;
        }
        if (nowState == State.Loading) yield break;
        nowState = State.Loading;
        string path = url.StartsWith("http") || url.StartsWith("file:") ? url : "file://" + url;
        WWW www = new WWW(path);
        yield return www;
        if (!string.IsNullOrEmpty(www.error)) {
            Debug.LogError("File load error.\n" + www.error);
            nowState = State.None;
            yield break;
        }
        yield return StartCoroutine(UniGif.GetTextureListCoroutine(www.bytes, (list, loops, w, h) => {
            if (list == null) { nowState = State.None; return; }
            gifTextureList = list;
            loopCount = loops;
            width = w;
            height = h;
            nowState = State.Ready;
        }, filterMode, wrapMode));
        if (nowState == State.Ready && autoPlay) Play();
    }

    public void Play()
    {
        if (nowState != State.Ready && nowState != State.Pause) return;
        if (nowState == State.Ready) { frame = 0; frameTime = 0; loopsDone = 0; ShowFrame(); }
        nowState = State.Playing;
    }

    public void Pause() { if (nowState == State.Playing) nowState = State.Pause; }

    public void Stop() { if (nowState == State.Playing || nowState == State.Pause) nowState = State.Ready; }

    void Update()
    {
        if (nowState != State.Playing || FrameCount == 0) return;
        frameTime += Time.deltaTime;
        while (frameTime >= gifTextureList[frame].m_delaySec && nowState == State.Playing) {
            frameTime -= gifTextureList[frame].m_delaySec;
            if (frame + 1 < FrameCount) frame++;
            else if (loopCount == 0 || ++loopsDone < loopCount) frame = 0;
            else { nowState = State.Ready; break; }
            ShowFrame();
            if (gifTextureList[frame].m_delaySec <= 0) break;
        }
    }

    private void ShowFrame()
    {
        if (rawImage != null) rawImage.texture = gifTextureList[frame].m_texture2d;
    }
}
