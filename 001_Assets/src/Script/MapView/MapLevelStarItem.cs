/*
 * Animates one star: SetInfo plays that star's sound and a configured image effect, and when the
 * sound ends the star asks its ReadTreeMapItem to show the next star.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class MapLevelStarItem : MonoBehaviour {
	ReadTreeMapItem View;
	Image StateImage;
	bool IsInit=false;
	int Index=0;
	string audioPath;
    string effectConfig = "S,3/3/3,0.2|S,1/1/1,0.2";
	void Init(){
        if (!IsInit)
        {
			StateImage=transform.GetComponent<Image>();
			IsInit=true;
		}
	}
	public void SetInfo(int index,ReadTreeMapItem view){
        Init();
		Index=index;
        View = view;
        audioPath= "Audio/Star" + (index + 1).ToString();
		AudioManager.Instance.LocalAudioCallBack(audioPath,AudioEnd);
		StateImage.rectTransform.localScale=Vector3.one;
		StateImage.gameObject.SetActive(true);
        ImageEffectManager.Instance.GetImage(StateImage);
        ImageEffectManager.Instance.EffectDataAnalysis(effectConfig);
	}
	public void InitStar(){
        if (StateImage!=null)
        {
			StateImage.rectTransform.localScale=Vector3.one;
		}
	}
    void OnDisable()
    {
        if (StateImage != null)
        {
            StateImage.gameObject.SetActive(false);
        }
    }
	/// <summary>
	/// With index 0, the Star1 sound ends, Index becomes 1 and the view is asked to show star 1 out
	/// of its StarCount.
	/// </summary>
	void AudioEnd(){
		Index++;
        View.ShowStarEffect(Index, View.StarCount);
	}
}
