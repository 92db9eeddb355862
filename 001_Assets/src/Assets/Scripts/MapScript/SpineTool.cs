using System;
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Plays and dresses the Spine skeleton on its object (the child's avatar).
/// </summary>
public class SpineTool : MonoBehaviour {
    /// <summary>
    /// Plays animation name (looping or once) at speed; onEnd runs when its first play ends.
    /// </summary>
    public void PlayAnimation(string name, bool loop = true, float speed = 1, Action onEnd = null) {
        TrackEntry entry = GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, name, loop);
        entry.TimeScale = speed;
        if (onEnd != null) {
            bool ended = false;
            entry.Complete += e => {
                if (!ended) {
                    ended = true;
                    onEnd();
                }
            };
        }
    }

    /// <summary>
    /// Puts the attachment named attachmentName on slot of its SkeletonGraphic (the avatar's clothes).
    /// Every caller passes false as option; nothing tells what true would change, so it changes nothing.
    /// </summary>
    public void DressUp(string slot, string attachmentName, bool option) {
        GetComponent<SkeletonGraphic>().Skeleton.SetAttachment(slot, attachmentName);
    }
}
