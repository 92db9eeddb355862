using System;
using System.Collections.Generic;
using System.IO;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Sounds (AudioManager), covers (LoadIconManager) and image effects (ImageEffectManager).</summary>
public class MediaTests {
    public MediaTests() { TestApp.Fresh(); }

    // Job 4: a local clip (Resources "Audio/...") plays for its length, then its callback runs once; a pause holds the end back.
    [Fact]
    public void LocalClipCallsBackAtItsEnd() {
        string dir = Environment.GetEnvironmentVariable("APP_RESOURCES_DIR");
        // Resources come from APP_RESOURCES_DIR if set, else from a Resources folder beside the
        // test binary.
        string wav = Path.Combine(string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "Resources") : dir, "Audio", "MediaTestTone.wav");
        Directory.CreateDirectory(Path.GetDirectoryName(wav));
        File.WriteAllBytes(wav, TestApp.Wav(0.5f));
        try {
            int ended = 0;
            AudioManager audio = SingletonMonoBehaviour<AudioManager>.Instance;
            audio.LocalAudioCallBack("Audio/MediaTestTone", () => ended++);
            Assert.Equal(0.5f, audio.AudioLengh(), 3);
            Assert.Equal("MediaTestTone", audio.GetPlayName());
            // Nine frames at 30 a second play 0.3 s, leaving about 0.2 s of the 0.5 s clip.
            EngineHost.RunFrames(9);
            audio.PauseAudio();
            EngineHost.RunFrames(30);
            Assert.Equal(0, ended);
            // Paused, the audio still counts as playing but no sound runs.
            Assert.True(audio.GetAudioPlay() && !audio.IsPlaying());
            audio.ContinuPlayAudio();
            float resumed = Time.time;
            TestApp.RunUntil(() => ended > 0);
            // The remaining 0.2 s, with a frame's slack either side.
            Assert.InRange(Time.time - resumed, 0.15f, 0.3f);
            EngineHost.RunFrames(3);
            Assert.Equal(1, ended);
            Assert.False(audio.GetAudioPlay());
        } finally {
            File.Delete(wav);
        }
    }

    // Server audio as RecordListInfoItem (callback as it starts) and ReadTreeModel (flag: at its end) call it;
    // StopAudio and a newer audio drop a pending callback; a failed download calls nothing.
    [Fact]
    public void ServerAudioCallbacksAndStops() {
        File.WriteAllBytes(Path.Combine(TestApp.Replies, "a.wav"), TestApp.Wav(0.4f));
        string url = TestApp.Server.BaseUrl + "a.wav";
        AudioManager audio = SingletonMonoBehaviour<AudioManager>.Instance;
        List<string> calls = new List<string>();
        // This callback runs as playback starts, so it records true.
        audio.ServerAudio(url, () => calls.Add("start " + audio.IsPlaying()));
        TestApp.RunUntil(() => calls.Count > 0);
        Assert.Equal(0.4f, audio.AudioLengh(), 3);

        // With the flag set, the callback waits for the 0.4 s clip to end.
        audio.ServerAudio(url, () => calls.Add("end"), true);
        TestApp.RunUntil(() => audio.IsPlaying());
        float started = Time.time;
        TestApp.RunUntil(() => calls.Count > 1);
        Assert.InRange(Time.time - started, 0.35f, 0.5f);

        // None of the next five calls may reach its callback. Stop and newer audio drop the
        // pending ones, and the missing URL fails.
        audio.LocalAudioCallBack("Audio/none", () => calls.Add("stopped"));
        audio.StopAudio();
        audio.ServerAudio(url, () => calls.Add("replaced"), true);
        audio.LocalAudio("Audio/none");
        audio.ServerAudio(url + "-missing", () => calls.Add("404"));
        EngineHost.RunUntil(() => false, 1f);
        Assert.Equal(new[] { "start True", "end" }, calls);
    }

    // Job 4: DownLoadView.LoadIcon (as PackageController calls it) shows the served cover fitted to its 400x400 frame;
    // the second time the cached file is read: the server saw one request.
    [Fact]
    public void ServedCoverIsShownThenReadFromTheCache() {
        File.WriteAllBytes(Path.Combine(TestApp.Replies, "cover.png"), new Texture2D(200, 100).EncodeToPNG());
        GlobalVars.bookList = new JArray();
        GameObject root = new GameObject("UI_DownLoad", typeof(RectTransform));
        Image icon = Child(root, "BookIcon", typeof(Image)).GetComponent<Image>();
        Child(root, "Desc", typeof(Text));
        GameObject bar = Child(root, "ProcessBG", typeof(Image));
        Child(bar, "ProcessIcon", typeof(Image));
        Child(bar, "Process", typeof(Text));
        Child(bar, "DirectionIcon", typeof(Image));
        DownLoadView view = root.AddComponent<DownLoadView>();

        view.LoadIcon(TestApp.Server.BaseUrl + "cover.png");
        TestApp.RunUntil(() => icon.sprite != null);
        // 200x100 fitted into 400x400 scales by 2, giving 400x200.
        Assert.Equal(new Vector2(400, 200), icon.rectTransform.sizeDelta);
        icon.sprite = null;
        view.LoadIcon(TestApp.Server.BaseUrl + "cover.png");
        TestApp.RunUntil(() => icon.sprite != null);
        Assert.Equal(200, icon.sprite.texture.width);
        // Only one request reached the server, so the second load came from the cache.
        Assert.Single(TestApp.Server.Requests, r => r.Path == "/cover.png");
    }

    // A recycled item asks for another cover before the first arrives: only the last one is handed over; a 404 calls nothing.
    [Fact]
    public void OnlyTheLastCoverAskedForArrives() {
        File.WriteAllBytes(Path.Combine(TestApp.Replies, "a.png"), new Texture2D(4, 4).EncodeToPNG());
        File.WriteAllBytes(Path.Combine(TestApp.Replies, "b.png"), new Texture2D(8, 8).EncodeToPNG());
        Image icon = new GameObject("icon", typeof(Image)).GetComponent<Image>();
        List<string> got = new List<string>();
        LoadIconManager covers = SingletonMonoBehaviour<LoadIconManager>.Instance;
        // All three calls share the icon, as a recycled item does. Only the last request for it
        // may be handed over.
        covers.GetServerCover(TestApp.Server.BaseUrl + "a.png", icon, null, w => got.Add("a"));
        covers.GetServerCover(TestApp.Server.BaseUrl + "b.png", icon, null, w => got.Add("b" + w.texture.width));
        covers.GetServerCover(TestApp.Server.BaseUrl + "none.png", null, null, w => got.Add("404"));
        EngineHost.RunUntil(() => TestApp.Server.Requests.Count == 3 && got.Count > 0, 5f);
        EngineHost.RunFrames(5);
        Assert.Equal(new[] { "b8" }, got);
    }

    // Effect strings: parts joined by '&' play together (S scale, P local position, A fade from the other end) and the
    // sequence ends with the longest; a string kept by GetImageEffect(string) plays on the next GetImageData(img); an
    // unreadable one gives no sequence. Fitting: inside the frame, or covering the canvas for 0x0. Placing by anchor.
    [Fact]
    public void EffectStringsFittingAndPlacing() {
        ImageEffectManager fx = ImageEffectManager.Instance;
        Image img = new GameObject("img", typeof(Image)).GetComponent<Image>();
        bool done = false;
        fx.GetImage(img);
        // Both parts start together. After 12 frames (0.4 s) the 0.3 s move is done but the 0.5 s
        // scale is not.
        fx.EffectDataAnalysis("S,2/2/2,0.5&P,0/244/0,0.3");
        fx.sequence.OnComplete(() => done = true);
        EngineHost.RunFrames(12);
        Assert.Equal(new Vector3(0, 244, 0), img.rectTransform.localPosition);
        Assert.False(done);
        TestApp.RunUntil(() => done);
        Assert.Equal(new Vector3(2, 2, 2), img.rectTransform.localScale);
        Assert.True(fx.IsContainsScale("A,1,0.2&S,1/1/1,0.5"));
        Assert.False(fx.IsContainsScale("A,1,0.2") || fx.IsContainsScale(null));

        // A fade to 0 starts from the other end, 1. It plays on the next GetImageData.
        fx.GetImageEffect("A,0,0.2");
        fx.GetImageData(img);
        Assert.Equal(1f, img.color.a);
        EngineHost.RunFrames(8);
        Assert.Equal(0f, img.color.a);
        // An unknown effect letter gives no sequence.
        fx.GetImageEffect(img, "Q,1,x");
        Assert.Null(fx.sequence);

        img.sprite = Sprite.Create(new Texture2D(120, 160), new Rect(0, 0, 120, 160), Vector2.zero);
        fx.GetImageData(img, 300, 300);
        // 120x160 inside 300x300 scales by min(2.5, 1.875), giving 225x300.
        Assert.Equal(new Vector2(225, 300), img.rectTransform.sizeDelta);
        fx.GetImageData(img, 0, 0);
        // A 0x0 frame covers the canvas. 120x160 scaled by 12 gives 1440x1920.
        Assert.Equal(new Vector2(1440, 1920), img.rectTransform.sizeDelta);

        RectTransform r = img.rectTransform;
        fx.GetCenterData("C", r, 10, 20);
        Assert.Equal((new Vector2(0.5f, 0.5f), new Vector2(10, -20)), (r.anchorMin, r.anchoredPosition));
        fx.GetCenterData("RB", r);
        Assert.Equal(new Vector2(1, 0), r.pivot);
        // A null anchor places from the top left, so y is negated: (5, 5) gives (5, -5).
        fx.GetCenterData(null, r, 5, 5);
        Assert.Equal((new Vector2(0, 1), new Vector2(5, -5)), (r.anchorMax, r.anchoredPosition));
    }

    static GameObject Child(GameObject parent, string name, Type component) {
        GameObject go = new GameObject(name, component);
        go.transform.SetParent(parent.transform);
        return go;
    }

}
