using System;
using BookReader;
using UnityEngine;

/// <summary>
/// The reader's page side ("PageContent"): builds and ticks the book's node tree, runs the page found or chosen.
/// </summary>
public class ARPagesController : MonoBehaviour {
    public static ARPagesController Instance {
        get {
            throw new NotImplementedException("see issue 8");
        }
    }

    public NodeTree pageTree { get; set; }
    public Section CurrSection { get; set; }
    //index of the page being read (-1: none yet)
    public int currPageIndex { get; set; } = -1;
    public bool IsNewPage { get; set; }
    public string LastEventName { get; set; }

    /// <summary>
    /// A page marker was seen by the camera.
    /// </summary>
    public void OnFind(string key) {
        throw new NotImplementedException("see issue 8");
    }

    public void ReadPage(int pageIndex, bool isClick) {
        throw new NotImplementedException("see issue 8");
    }

    public void GoToSection(int sectionId) {
        throw new NotImplementedException("see issue 8");
    }

    public bool OnPageReadComplete(bool check) {
        throw new NotImplementedException("see issue 8");
    }

    public AudioSource GetAudioSource() {
        throw new NotImplementedException("see issue 8");
    }

    public void PlayAudio(string src, Action<AudioClip> onEnd) {
        throw new NotImplementedException("see issue 8");
    }

    public void PlayAudio(AudioClip clip) {
        throw new NotImplementedException("see issue 11");
    }

    public void StopAudio() {
        throw new NotImplementedException("see issue 11");
    }

    public GameObject CreateHotObject(string src, Rect rect, string key) {
        throw new NotImplementedException("see issue 9");
    }
}
