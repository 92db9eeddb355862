/// <summary>
/// What the play bar (PlayProcessView) drives: the narration of an audio book or the video of a video book.
/// </summary>
public interface IMediaPlayerController {
    /// <summary>The length in seconds.</summary>
    float Duration { get; }
    /// <summary>
    /// True while the media runs; the bar moves only then.
    /// </summary>
    bool isPlaying { get; }
    /// <summary>The position in seconds.</summary>
    float Seek { get; set; }
    /// <summary>
    /// Play and Pause return a bool that the play bar never reads.
    /// </summary>
    bool Play();
    bool Pause();
}
