/*
 * Places a 3D model with an animation in the scene and reports when it has stopped. OnStart gets
 * the GameObject in one of three ways: from a package bundle through a callback, from a prefab
 * named by src, or from an existing animation found by tag. InitModelInfo then applies position,
 * the rotation and scale strings, the layer for the whole hierarchy, and visibility. OnUpdate
 * succeeds only when playMode is "end" and the animation is not playing.
 */
using System;
using UnityEngine;
namespace BookReader
{
	/// <summary>
	/// 3D动画
	/// </summary>
	public class Animation3D:ViewNode
	{
		public string src;
		public string scale="1,1,1";
		public string rotation="0,0,0";
		public string playMode;
		public string layer;
		public bool visible=true;
		public UnityEngine.Animation anim;
		public bool inPackage = false;

		public Animation3D ()
		{
		}

		protected override void OnStart ()
		{
			base.OnStart ();
			// On this path, displayObject and anim stay null until the loader's callback runs, so
			// OnUpdate returns Running until then.
			if (inPackage)
			{
				ARReadController.Instance.LoadAssetsBundleFromPackage(src, (GameObject loadObj) => {
					this.displayObject = loadObj;
					this.anim = this.displayObject.GetComponent<UnityEngine.Animation>();
					InitModelInfo(displayObject);
					}, layer);
			}
			else
			{
				if (!string.IsNullOrEmpty(src))
	            {
					displayObject = ARReadController.Instance.AddPrefabObject(src, layer);
					anim = displayObject.GetComponentInChildren<UnityEngine.Animation>();	
	            }
	            else
	            {
					anim = ARReadController.Instance.AddAnimationByTag(tag, layer);
					// On the tag path, the parent of the animation's transform is treated as the
					// model root.
					displayObject = anim.transform.parent.gameObject;
	            }
				InitModelInfo(displayObject);
				DebugLogManager.DebugInfo(src + "   play  " + anim.clip.name);
			}
		
		}
      
		protected override Status OnUpdate ()
		{
			if (anim != null && !anim.isPlaying&&playMode=="end") {
				return Status.Success;
			}
			return Status.Running;
		}

		void InitModelInfo (GameObject obj)
		{
			// Each string needs at least three comma-separated numbers, for example "1,1,1". Fewer
			// parts make the indexing throw, and non-numeric parts make float.Parse throw.
			String[] temp_scale = scale.Split(new Char[]{','});
			String[] temp_rotate = rotation.Split(new Char[]{','});
			obj.transform.localPosition = new Vector3(x,y,z);
			obj.transform.localRotation = Quaternion.Euler(float.Parse(temp_rotate[0]),float.Parse(temp_rotate[1]),float.Parse(temp_rotate[2]));
			obj.transform.localScale = new Vector3(float.Parse(temp_scale[0]),float.Parse(temp_scale[1]),float.Parse(temp_scale[2]));
	        if (string.IsNullOrEmpty(layer)==false)
	        {
				// At both call sites, obj and displayObject are the same object.
				AddChildNodeLayer(displayObject.transform, layer);
	        }
			obj.SetActive (visible);
		}

      /// <summary>
      /// Recursively assigns the named layer to trans and to every descendant, depth first.
      /// </summary>
      public  static  void   AddChildNodeLayer(Transform trans,string layerName)
		{
			trans.gameObject.layer = LayerMask.NameToLayer(layerName);
			foreach (Transform tran in trans)
			{
				tran.gameObject.layer = LayerMask.NameToLayer(layerName);
				if (tran.childCount > 0)
				{
					AddChildNodeLayer(tran.transform,layerName);
				}
			}
		}
	}
}
