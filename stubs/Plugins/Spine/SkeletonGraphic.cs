// Stand-in of spine-unity's components (Spine.Unity.SkeletonDataAsset, SkeletonGraphic, SkeletonAnimation): a skeleton whose AnimationState runs every frame.
using Spine;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    /// <summary>The skeleton data asset (a ScriptableObject in Unity); without skeleton files it only names the data.</summary>
    public class SkeletonDataAsset : UnityEngine.Object
    {
        private SkeletonData data;

        /// <summary>
        /// This always gives data, built once and kept, that is empty except for the asset's name.
        /// spine-unity reads the skeleton file instead, and returns null when that file is missing
        /// or fails to load.
        /// </summary>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (data == null) data = new SkeletonData { Name = name };
            return data;
        }
    }

    internal static class SkeletonSetup
    {
        // builds the skeleton and its animation state, with the initial skin and starting animation
        internal static void Build(SkeletonDataAsset asset, string skin, string animation, bool loop, out Skeleton skeleton, out Spine.AnimationState state)
        {
            SkeletonData data = asset != null ? asset.GetSkeletonData(true) : new SkeletonData();
            skeleton = new Skeleton(data);
            if (!string.IsNullOrEmpty(skin) && skin != "default") skeleton.SetSkin(skin);
            state = new Spine.AnimationState(data);
            if (!string.IsNullOrEmpty(animation)) state.SetAnimation(0, animation, loop);
        }
    }

    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public string startingAnimation = "";
        public bool startingLoop;
        public float timeScale = 1f;
        public bool freeze;

        private Skeleton skeleton;
        private Spine.AnimationState state;

        public bool IsValid { get { return skeleton != null; } }
        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
        public Spine.AnimationState AnimationState { get { Initialize(false); return state; } }
        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

        public void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            SkeletonSetup.Build(skeletonDataAsset, initialSkinName, startingAnimation, startingLoop, out skeleton, out state);
        }

        protected override void Awake() { base.Awake(); Initialize(false); }

        public virtual void Update()
        {
            if (freeze || skeleton == null) return;
            state.Update(Time.deltaTime * timeScale);
        }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public string AnimationName;
        public bool loop;
        public float timeScale = 1f;

        private Skeleton skeleton;
        private Spine.AnimationState state;

        public bool valid { get { return skeleton != null; } }
        public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
        public Spine.AnimationState AnimationState { get { Initialize(false); return state; } }

        public virtual void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            SkeletonSetup.Build(skeletonDataAsset, initialSkinName, AnimationName, loop, out skeleton, out state);
        }

        protected virtual void Awake() { Initialize(false); }

        protected virtual void Update()
        {
            if (skeleton == null) return;
            state.Update(Time.deltaTime * timeScale);
        }
    }
}
