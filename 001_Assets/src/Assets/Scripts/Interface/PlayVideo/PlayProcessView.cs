/*
 * Drives a playback progress bar with play and pause buttons for an IMediaPlayerController. Init
 * finds the child UI once, wires the buttons, the slider and the touch callback, and registers
 * this view with PerformanceController. SetMediaPlayerController resets the display and attaches a
 * new controller. Each Update polls the controller: it latches the duration once it turns positive
 * and copies the seek position onto the slider and time labels while playing. When playback has
 * stopped with the slider above 0.95, it treats the clip as finished, runs the completion check
 * and rewinds. Dragging the slider seeks the controller only while SliderTouchCheck reports a
 * press.
 */
using UnityEngine;
using UnityEngine.UI;
public class PlayProcessView : MonoBehaviour {

    Slider Process;
    SliderTouchCheck touchView;
    Text CurTime;
    Text TotalTime;

    Button Play;
    Button Pause;

    /// <summary>
    /// Guards Init so lookups and listener registration happen once; without it every OnEnable
    /// would add another set of click and value listeners.
    /// </summary>
    bool IsInit = false;

    /// <summary>
    /// Stays null until SetMediaPlayerController. Update skips all work while it is null, but the
    /// button and slider handlers call it directly, so it must be assigned before the user can
    /// interact.
    /// </summary>
    IMediaPlayerController mMediaPlayerController;

    void Init()
    {
        if (!IsInit)
        {
            Process = transform.Find("Slider").GetComponent<Slider>();
            touchView = Process.GetComponent<SliderTouchCheck>();
            touchView.EventCallback = EventCallback;
            CurTime = Process.transform.Find("CurTime").GetComponent<Text>();
            TotalTime = Process.transform.Find("TotalTime").GetComponent<Text>();

            Play = transform.Find("Play").GetComponent<Button>();
            Pause = transform.Find("Pause").GetComponent<Button>();

            Play.onClick.AddListener(OnClickPlay);
            Pause.onClick.AddListener(OnClickPause);
            Process.onValueChanged.AddListener(ValueChange);
            // InitState uses the fields found above, so it has to come after the lookups.
            InitState();
            SingletonMonoBehaviour<PerformanceController>.Instance.view = this;
            IsInit = true;
        }
    }

    public void SetMediaPlayerController(IMediaPlayerController controller)
    {
        // Init runs first so the UI references exist even if this is called before the object was
        // ever enabled.
        Init();
        InitState();
        mMediaPlayerController = controller;
        // Setting this back to 0 makes Update read the duration again from the new controller.
        mDuration = 0;
    }

    /// <summary>
    /// Clip length in the same units as the controller's Seek. A value of 0 means the length is not
    /// yet known.
    /// </summary>
    float mDuration;

    void Update()
    {
        if (mMediaPlayerController != null)
        {
            // Duration can read 0 until the media has loaded, so it is latched on the first frame
            // it becomes positive.
            if (mDuration == 0 && mMediaPlayerController.Duration > 0)
            {
                mDuration = mMediaPlayerController.Duration;
                TotalTime.text = GetTime((int)mDuration);
                Debug.Log("TotalTime.text: "+TotalTime.text);
            }
            if(mDuration > 0)
            {
                if(mMediaPlayerController.isPlaying)
                {
                    CurTime.text = GetTime((int)mMediaPlayerController.Seek);
                    // The slider holds the fraction played. For example, Seek 30 with a duration
                    // of 120 gives 0.25.
                    Process.value = mMediaPlayerController.Seek / mDuration;
                    // In bilingual books, a "pleasePage" audio that is still playing when the
                    // video runs is stopped, so the two don't overlap.
                    if (GlobalVars.currReadBook.isBilingual)
                    {
                        if (SingletonMonoBehaviour<AudioManager>.Instance.IsPlaying() && SingletonMonoBehaviour<AudioManager>.Instance.GetPlayName() == "pleasePage")
                        {
                            Debug.Log("isBilingual =="+GlobalVars.currReadBook.isBilingual);
                            SingletonMonoBehaviour<AudioManager>.Instance.StopAudio();
                        }
                    }
                    Debug.Log("isPlaying =="+ mMediaPlayerController.isPlaying + " Process==" + mMediaPlayerController.Seek + " / " + mDuration + " = " +Process.value);
                }
                else
                {
                    // The int cast truncates, so this is true only when the slider is exactly 1,
                    // meaning completion was already handled. Returning here keeps the end steps
                    // from repeating every frame.
                    if ((int)Process.value == 1)
                    {
                        Debug.Log("mMediaPlayerController = " + mMediaPlayerController+"int(已完成)");
                        return;
                    }
                    // A stop past 95% is taken as reaching the end, while a pause earlier leaves
                    // things alone. For example, Seek 118 of 120 gives 0.983, which counts as
                    // finished.
                    if (Process.value > 0.95f)
                    {
                        Debug.Log("==================完成" + Process.value);
                        // Setting exactly 1 is what the check above relies on to run this block
                        // only once.
                        Process.value = 1;
                        CurTime.text = GetTime((int)mDuration);
                        if (GlobalVars.currReadBook.isBilingual)
                        {
                            SingletonMonoBehaviour<AudioManager>.Instance.LocalAudio("Audio/pleasePage", false);
                        }
                        SingletonMonoBehaviour<PerformanceController>.Instance.ReadCompleteCheck();
                        // OnClickEnd rewinds the controller to 0 and shows Play, but the slider
                        // stays at 1 until Play is pressed.
                        OnClickEnd();
                    }
                }
            }
        }
        
    }

    void OnEnable()
    {
        Init();
    }

    void OnDisable()
    {
        InitState();
    }
    /// <summary>
    /// This fires both for user drags and when Update writes Process.value. The IsPress check keeps
    /// programmatic updates from seeking the controller back onto itself.
    /// </summary>
    public void ValueChange(float progress)
    {
        //本人手动拉动点点
        if (touchView.IsPress)
        {
            Debug.Log("手动=="+progress);
            // For example, progress 0.5 with a duration of 120 seeks to 60.
            mMediaPlayerController.Seek = mMediaPlayerController.Duration * progress;
        }
    }

    /// <summary>
    /// Shows Pause and hides Play, which is the playing state.
    /// </summary>
    void InitState()
    {
        CurTime.text = "0'00''";
        TotalTime.text = "0'00''";
        Process.value = 0;
        Play.gameObject.SetActive(false);
        Pause.gameObject.SetActive(true);
    }

    void OnClickPlay()
    {
        // Pressing Play after completion puts the slider back at 0, so the exactly-1 guard in
        // Update stops blocking progress updates.
        if (Process.value == 1)
        {
            Process.value = 0;
        }
        if (mDuration < 0)
        {
            mDuration = 0;
        }
        Debug.Log("OnClickPlay");
        Play.gameObject.SetActive(false);
        Pause.gameObject.SetActive(true);
        mMediaPlayerController.Play();
    }
    public void OnClickPause()
    {
        Debug.Log("OnClickPause");
        Play.gameObject.SetActive(true);
        Pause.gameObject.SetActive(false);
        mMediaPlayerController.Pause();
    }

    //结束暂停
    void OnClickEnd()
    {
        Debug.Log("OnClickEnd");
        Play.gameObject.SetActive(true);
        Pause.gameObject.SetActive(false);
        mMediaPlayerController.Seek = 0;
        mMediaPlayerController.Pause();
    }
    /// <summary>
    /// On touch down it seeks to the slider position and pauses. On release it resumes through
    /// OnClickPlay.
    /// </summary>
    void EventCallback(bool isPressed)
    {
        if (isPressed)
        {
            mMediaPlayerController.Seek = mMediaPlayerController.Duration * Process.value;
            OnClickPause();
        }
        else
        {
            OnClickPlay();
        }
    }

    /// <summary>
    /// Formats whole seconds as minutes'seconds''. The hour part is split off and not shown, and
    /// seconds are not zero-padded. For example, 3725 gives H 1, M 2, S 5 and the text "2'5''".
    /// </summary>
    string GetTime(int time)
    {
        int H = time / 3600;
        int M = (time - H * 3600) / 60;
        int S = time - H * 3600 - M * 60;

        return M + "'" + S +"''";
    }
}
