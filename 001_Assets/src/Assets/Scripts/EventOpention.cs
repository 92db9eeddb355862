/*
 * Draws one clickable answer option for a reading event and reports clicks to its parent selection
 * node. OnStart builds a button, alone or inside a frame image when frameSrc is set, plus a new
 * badge while the tag is not yet recorded as answered for the current page, a right badge, and a
 * guide highlight when the controller flags a guided event. A click stores the tag as the
 * controller's current click and calls the parent's OnSelect; the parent's later Show records that
 * tag as answered and swaps the new and guide markers for the right one. The guide highlight
 * pulses by alternating two tweens until Hide or Show stops it.
 */
using UnityEngine.UI;
using BookReader;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class EventOpention : SuperViewNode, IReadInput, IInputEffect, IReadHide, IReadFindNode, IReadShow,IReadDisabled {
	public string src;
	public bool isPK = false;
	public float delay = 2f;
	public float scale = 1f;
	public string frameSrc = string.Empty;
	public string newImg = "newImg.png";
	public string guildImg = "guildImg.png";
	public string rightImg = "rightImg.png";
	/// <summary>
	/// Two tween specs separated by '|': LoopEffect plays the first and OnLoopEnd the second.
	/// </summary>
	private string loopConfig = "S,1/1/1,0.5|S,0.8/0.8/0.8,0.5";
	private float startTime = 0;
	private bool isCreate = false;
	private bool isSelected = false;
	private RectTransform trans = null;
	private Node parentNode = null;
	public Image frameImage = null;
	private bool disabled = false;
	private GameObject newObj = null;
	private GameObject guildObj = null;
	private GameObject rightObj = null;
	/// <summary>
	/// Whether this tag was already answered on the current page when OnStart ran; RightImgCall
	/// applies it once the right image loads.
	/// </summary>
	private bool RightState = false;
	/// <summary>
	/// Checked at each half of the pulse; setting it true ends the loop at the next tween
	/// completion and restores the scale.
	/// </summary>
	private bool isStopLoopEffect = true;

	protected override void OnStart () {
		DebugLogManager.DebugInfo ("EventOption OnStart");
		base.OnStart ();
		// Without frameSrc a plain button is made once and stays hidden until the parent calls
		// Show.
		if (string.IsNullOrEmpty (frameSrc)) {
			if (displayObject == null) {
				Button button = ARReadController.Instance.AddUIButton (src, true, null);
				displayObject = button.gameObject;
				trans = button.GetComponent<RectTransform> ();
				ImageEffectManager.Instance.GetCenterData (center, trans, x, y);
				button.onClick.AddListener (delegate {
					ClickHandler ();
				});
			}
			displayObject.SetActive (false);
			startTime = Time.time;
		} else {
			CreateSynthesisImage ();
		}

		//判断是否是该答案的红点出现
		if(!ARReadController.Instance.CheckEventOpentionState(ARPagesController.Instance.currPageIndex,tag)){
			// Only an option not yet answered on this page gets a new badge.
			RightState = false;
			if (newObj == null) {
				newObj = ARReadController.Instance.AddUIImage (newImg, true, null).gameObject;
				RectTransform newRect = newObj.GetComponent<RectTransform> ();
				ImageEffectManager.Instance.GetCenterData (center, newRect, x, y + 125f);
			}
		}else{
			RightState = true;
		}
		if (rightObj == null) {
			rightObj = ARReadController.Instance.AddUIImage (rightImg, true, RightImgCall).gameObject;
			RectTransform rightRect = rightObj.GetComponent<RectTransform> ();
			ImageEffectManager.Instance.GetCenterData (center, rightRect, x+125f, y-125f);

		}
			
		// On a repeated start the guide object already exists, so it is checked against the
		// parent's guided tags here instead of in GuildImgCall.
		if (ARReadController.Instance.IsRightEvent) {
			if (guildObj == null) {
				guildObj = ARReadController.Instance.AddUIImage (guildImg, true, GuildImgCall).gameObject;
				RectTransform guildRect = guildObj.GetComponent<RectTransform> ();
				ImageEffectManager.Instance.GetCenterData (center, guildRect, x, y);
			} else {
				if (parentNode != null)
					(parentNode as EventSelect).UpdateObjState (guildObj, tag);
				if (guildObj.activeInHierarchy) {
					isStopLoopEffect = false;
					StartLoopEffect();
				}
			}
		}

		// Clears any leftover click tag so Show records no answer until this option is clicked.
		ARReadController.Instance.CurClickEventTag = "-1";
	}

	private void RightImgCall(Image img){
		img.raycastTarget = false;
		img.gameObject.SetActive (RightState);
	}

	/// <summary>
	/// Runs when the guide image loads: it starts hidden and is enabled only if the parent lists
	/// this tag, which also starts the pulse.
	/// </summary>
	private void GuildImgCall(Image img){
		img.raycastTarget = false;
		img.gameObject.SetActive (false);
		if (parentNode != null)
			(parentNode as EventSelect).UpdateObjState (guildObj, tag);
		if (guildObj.activeInHierarchy) {
			isStopLoopEffect = false;
			StartLoopEffect();
		}
	}

	private void NewImgCall(Image img){
		img.raycastTarget = false;
	}
		

	/// <summary>
	/// Children run only after a click; when they succeed under a parent that is not a selection, a
	/// Group parent is told this tag is complete.
	/// </summary>
	protected override Status OnUpdate () {
		if (isSelected) {
			Status status = base.OnUpdate ();
			if (status == Status.Success && !(parentNode is IReadSelect)) {
				SetDisabled (false);
				if (parentNode is Group) {
					(parentNode as Group).OnComplete (tag);
				}
			}
			return status;
		}
		return Status.Running;
	}

	private float ElapsedTime {
		get {
			return Time.time - startTime;
		}
	}

	public override void Destroy () {
		// In readMode 1 with an endEffect, the frame tween plays first and teardown waits for
		// OnEffectEnd; otherwise everything is removed at once.
		if (GlobalVars.currReadBook.readMode == 1) {
			DestroyGuild ();
			ARReadController.Instance.IsRightEvent = false;
			if (!string.IsNullOrEmpty (endEffect)) {
				ImageEffectManager.Instance.GetImageEffect (frameImage, endEffect);
				if (ImageEffectManager.Instance.sequence != null)
					ImageEffectManager.Instance.sequence.OnComplete (OnEffectEnd);
				else {
					base.Destroy ();
					DestoryFrame ();
				}
			} else {
				base.Destroy ();
				DestoryFrame ();
			}
		} else {
			base.Destroy ();
			DestoryFrame ();
			DestroyGuild ();
			ARReadController.Instance.IsRightEvent = false;
		}
	}

	private void OnEffectEnd () {
		base.Destroy ();
		DestoryFrame ();
		// Success is reported only after the end effect has finished.
		Stop (Status.Success);
	}

	private void DestoryFrame () {
		if (frameImage != null)
			UnityEngine.Object.Destroy (frameImage);

		SetDisabled (false);
	}

	private void DestroyGuild () {
		if(newObj != null)
			UnityEngine.Object.Destroy (newObj);
		if (guildObj != null)
			UnityEngine.Object.Destroy (guildObj);
		if (rightObj != null)
			UnityEngine.Object.Destroy (rightObj);
	}

	/// <summary>
	/// A repeated click resets the children so they run from the start again.
	/// </summary>
	protected void ClickHandler () {
		if (isSelected) {
			foreach (Node node in children)
				node.Reset ();
		}
		isSelected = true;
		stoped = false;
		if (parentNode is IReadSelect) {
			ARReadController.Instance.CurClickEventTag = tag;
			(parentNode as IReadSelect).OnSelect (this);
		}
		SetDisabled (true);
		OtherReset ();
	}
		
	public void ClickEffect () {
		trans.DOScale (1.5f, 0.5f).OnComplete (delegate() {
			trans.DOScale (1f, 0.5f);
		});
	}
	//创建合成图片为true的选项
	public void CreateSynthesisImage () {
		// frameSrc has the form "image,a,b": the first part is the frame image, a and b are parsed
		// as floats in GetImageData; without a comma nothing is built.
		if (frameSrc.Contains (",")) {
			string[] frameArr = frameSrc.Split (',');
			frameImage = ARReadController.Instance.AddUIImage (frameArr [0], true, GetFrameImageData);
			RectTransform frameRect = frameImage.GetComponent<RectTransform> ();
			ImageEffectManager.Instance.GetCenterData (center, frameRect, x, y);
			Button button = ARReadController.Instance.AddUIButton (src, true, GetImageData);
			displayObject = button.gameObject;
			RectTransform m_rect = trans = button.GetComponent<RectTransform> ();
			// The button is parented into the frame and placed at its origin, so frame tweens move
			// both together.
			m_rect.transform.SetParent (frameImage.transform);
			ImageEffectManager.Instance.GetCenterData (center, m_rect, x, y);
			m_rect.anchoredPosition3D = Vector3.zero;
			button.onClick.AddListener (delegate {
				ClickHandler ();
			});
		}
	}

	private void GetImageData (UnityEngine.UI.Image img) {
		if (frameSrc.Contains (",")) {
			string[] frameArr = frameSrc.Split (',');
			// float.Parse throws if either part is not a number.
			ImageEffectManager.Instance.GetImageData (img, float.Parse (frameArr [1]), float.Parse (frameArr [2]));
			img.rectTransform.localScale = Vector3.one;
			ImageEffectManager.Instance.GetImageEffect (frameImage, startEffect);
		}
	}

	private void GetFrameImageData (UnityEngine.UI.Image img) {
		// The frame starts at zero scale when the start effect includes a scale step, so that
		// effect can grow it into view.
		if (ImageEffectManager.Instance.IsContainsScale (startEffect)) {
			img.rectTransform.localScale = Vector3.zero;
		}
	}

	public void OnClick () {
		ClickHandler ();
	}

	public override void Reset () {
		base.Reset ();
		isSelected = false;
		stoped = false;
		if (!(parentNode is IReadSelect))
			SetDisabled (false);
	}

	/// <summary>
	/// Resets every sibling in the page tree that is an OptionButton, skipping this node.
	/// </summary>
	private void OtherReset () {
        ARPagesController.Instance.pageTree.SiblingsAction(this, delegate (Node node) {
			if (node is OptionButton) {
				if (node!=this){
					node.Reset();
				}
			}
		});
	}

	public void SetDisabled (bool b) {
	}

	/// <summary>
	/// Does nothing before displayObject exists; otherwise hides the button, all markers and
	/// hideable children, and stops the pulse.
	/// </summary>
	public void Hide () {
		if (displayObject != null) {
			displayObject.SetActive (false);
			if(newObj != null)
				newObj.SetActive (false);
			if (guildObj != null){
					isStopLoopEffect = true;
					guildObj.SetActive (false);
			}
			if(rightObj != null)
				rightObj.SetActive (false);
			foreach (Node node in children) {
				if (node is IReadHide)
					(node as IReadHide).Hide ();
			}
		}
	}

	public void Show () {
		// If this option was just clicked, its answer is stored for the current page before the
		// badges are chosen below, so it now shows as answered.
		if(ARReadController.Instance.CurClickEventTag == tag){
			ARReadController.Instance.UpdateEventOpentionStateDic (ARPagesController.Instance.currPageIndex, tag);
			ARReadController.Instance.CurClickEventTag = "-1";
		}
		if (displayObject != null) {
			displayObject.SetActive (true);
			if(!ARReadController.Instance.CheckEventOpentionState(ARPagesController.Instance.currPageIndex,tag)){
				if (newObj != null)
					newObj.SetActive (true);
				//判断guildTag为true开启光效
				if (ARReadController.Instance.IsRightEvent && guildObj != null) {
					if (parentNode != null)
						(parentNode as EventSelect).UpdateObjState (guildObj, tag);
					if (guildObj.activeInHierarchy) {
						isStopLoopEffect = false;
						StartLoopEffect ();
					}
				}
			}else{
				if (rightObj != null)
					rightObj.SetActive (true);
				if (newObj != null)
					newObj.SetActive (false);
				if (guildObj != null) {
					isStopLoopEffect = true;	
					guildObj.SetActive (false);
				}
			}
			foreach (Node node in children) {
				if (node is IReadShow)
					(node as IReadShow).Show ();
			}
		
		}
	}

	public void SetParentNode (Node node) {
		parentNode = node;
	}
		
	public void StartLoopEffect () {
		guildObj.GetComponent<RectTransform> ().localScale = Vector3.one;
		LoopEffect ();
	}

	/// <summary>
	/// Plays the first tween and chains OnLoopEnd on completion; the two methods call each other
	/// through OnComplete until isStopLoopEffect is set, and the loop ends if no sequence is
	/// produced.
	/// </summary>
	private void LoopEffect () {
		if (isStopLoopEffect) {
			guildObj.GetComponent<RectTransform> ().localScale = Vector3.one;
			return;
		}
		string[] effectArr = loopConfig.Split ('|');
		if (guildObj != null) {
			guildObj.SetActive (true);
			ImageEffectManager.Instance.GetImage (guildObj.GetComponent<Image> ());
			ImageEffectManager.Instance.EffectDataAnalysis (effectArr [0]);
			if (ImageEffectManager.Instance.sequence != null)
				ImageEffectManager.Instance.sequence.OnComplete (OnLoopEnd);
		}
	}

	private void OnLoopEnd () {
		if (isStopLoopEffect) {
			guildObj.GetComponent<RectTransform> ().localScale = Vector3.one;
			return;
		}
		string[] effectArr = loopConfig.Split ('|');
		if (guildObj != null) {
			ImageEffectManager.Instance.GetImage (guildObj.GetComponent<Image> ());
			ImageEffectManager.Instance.EffectDataAnalysis (effectArr [1]);
			if (ImageEffectManager.Instance.sequence != null)
				ImageEffectManager.Instance.sequence.OnComplete (LoopEffect);
		}
	}
}
