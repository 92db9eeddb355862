/*
 * Runs a selection step whose children are clickable options. While the success flag is false it
 * ticks every option each frame, hides all options while a chosen one runs and shows them again
 * once it reports Success. guildTag lists the guided correct answers: options call UpdateObjState
 * to show their highlight only when their tag is listed, and CheckSuccess marks the event over in
 * ARReadController only when every guided tag is recorded for the current page. It also hides the
 * options when game mode is entered and once when the stage completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BookReader {
public class EventSelect : Node, IReadSelect {
	/* Tree定义：
		<Select time="" answer="1" score="入参">
			<Event effect="1" input="0" audio="" time="">
				<Option />
				<Tip />
			</Event>
			<Event effect="1" input="0" audio="" time="">
				<Option />
				<Tip />
			</Event>
		</Select>
	*/
	public int answer = -1;
    public int score;
    public string onSuccess = null;
    public string onFail = null;

	private bool enableMask = true;
	/// <summary>
	/// Pipe-separated tags of the guided answers; "-1" means none, which leaves guildTagList empty
	/// so CheckSuccess can never pass.
	/// </summary>
	public string guildTag = "-1";//指引正确答案
	/// <summary>
	/// Rebuilt on each OnStart with the distinct tags from guildTag, e.g. "a|b|a" gives [a, b].
	/// </summary>
	List<string> guildTagList = new List<string>();//指引正确答案List

	private bool success = false;
	/// <summary>
	/// The option chosen most recently; set by OnSelect and cleared once that option reports
	/// Success.
	/// </summary>
	internal Node lastSelectNode = null;
	private Event eventNode;
	private bool eventStarted = false;
	private bool selectDisabled = false;
	private bool IsReset = false;//判断完成后是否隐藏显示



	protected override void OnStart () {
		base.OnStart ();
		IsReset = false;
		// Cleared first so a repeated start does not keep tags from an earlier run.
		guildTagList.Clear ();
		if (guildTag != "-1") {
			string[] tags = guildTag.Split ('|');
			for (int i = 0; i < tags.Length; i++) {
				if (!guildTagList.Contains (tags [i])) {
					guildTagList.Add (tags [i]);
				}
			}
		}
		SetNode ();
	}

	protected override Status OnUpdate () {
		Status status = Status.Running;
		if (!success) {
			foreach (Node node in children) {
				if (node.Tick () == Status.Running) {
					status = Status.Running;
				}
			}
		}

		// When the chosen option has finished, the options are shown again and the event is
		// flagged over only if every guided tag has been answered.
		if (lastSelectNode != null && lastSelectNode.getStatus () == Status.Success) {
			lastSelectNode = null;
			Show ();
			if (CheckSuccess () && !ARReadController.Instance.IsEventOver) {
				ARReadController.Instance.IsEventOver = true;
			}
		}

		// EnterGameIndex records whether the game-mode hide has already happened, so options hide
		// once on entering and show once on leaving instead of every tick.
		if (ARReadController.Instance.IsEnterGame && ARReadController.Instance.EnterGameIndex == 0) {
			ARReadController.Instance.EnterGameIndex = 1;
			Hide ();
		} else if (!ARReadController.Instance.IsEnterGame && ARReadController.Instance.EnterGameIndex == 1) {
			ARReadController.Instance.EnterGameIndex = 0;
			Show ();

		}

		if (ARReadController.Instance.IsStageComplete && !IsReset) {
			Hide ();
			IsReset = true;
		}

		// Always Running, so this node never finishes by itself.
		return Status.Running;
	}
	/// <summary>
	/// Called by an option when it is clicked; hiding every option keeps the others out of view
	/// while the chosen one runs.
	/// </summary>
	public void OnSelect (Node selectNode) {
		lastSelectNode = selectNode;
		Hide ();
	}

	public Node GetSelect () {
		return lastSelectNode;
	}

	public override void Reset () {
		base.Reset ();
		foreach (Node node in children) {
			node.Destroy ();
			ARReadController.Instance.IsEnterGame = false;
			ARReadController.Instance.EnterGameIndex = 0;
		}
		lastSelectNode = null;
		success = false;
	}

	public override string ToString () {
		return "<Select> answer=" + answer;
	}

	private void Hide () {
		foreach (Node node in children) {
			if (node is IReadHide)
				(node as IReadHide).Hide ();
		}
	}

	private void Show () {
		foreach (Node node in children) {
			if (node is IReadShow)
				(node as IReadShow).Show ();
		}
	}

	private void SetNode () {
		foreach (Node node in children) {
			if (node is IReadFindNode) {
				(node as IReadFindNode).SetParentNode (this);	
			}
		}
	}

	//检查附属选项是否是对的
	public void UpdateObjState(GameObject obj, string tag){
		// Exact string match against the guided tags decides whether the highlight object is
		// active.
		bool contain = false;
		for (int i = 0; i < guildTagList.Count; i++) {
			if (guildTagList [i] == tag) {
				contain = true;
				break;
			}
		}
		if (contain) {
			obj.SetActive (true);
		} else {
			obj.SetActive (false);
		}
	}

	//检查指引选项全对的时候，才触发事件完成
	private bool CheckSuccess () {
		// False when IsRightEvent is off or no guided tags exist; otherwise each tag must be
		// marked for the current page, e.g. tags [a, b] with only a marked gives false.
		bool success = true;
		if (ARReadController.Instance.IsRightEvent) {
			if (guildTagList.Count > 0) {
				for (int i = 0; i < guildTagList.Count; i++) {
					if (!ARReadController.Instance.CheckEventOpentionState (ARPagesController.Instance.currPageIndex, guildTagList [i])) {
						success = false;
						break;
					}
				}
			} else {
				success = false;
			}
		} else {
			success = false;
		}
		return success;
	}
}
}
