/*
 * A tappable hotspot node in the reading page tree. OnStart builds a rectangle from x, y, width
 * and height, creates the hot object only if none is attached yet, and looks up its parent node.
 * OnClick marks the button selected, tells an IReadSelect parent, disables further clicks and
 * resets every sibling ARButton. OnUpdate ticks the children only while selected; on their Success
 * it notifies a Group parent, then either finishes or resets itself for another tap.
 */
using UnityEngine;
namespace BookReader
{
	/// <summary>
	/// 用于选择的热点物体
	/// </summary>
	public class ARButton : SuperViewNode, IReadInput, IReadDisabled
	{
		public string src;
		public string key;


		private bool isSelected;
		public int width;//热点宽度
		public int height;//热点高度
		Rect hotRect;
		private Node parentNode;//ARButton可能存在Group或者QuestionDrag或者直接存在子单元中
		public int kind=0;//0标准版出题 1选择按钮出题
	    private bool disabled=false;
		public ARButton()
		{
			this.NodeName = this.GetType().Name;
		}
		protected override void OnStart ()
		{
			base.OnStart ();
			ARReadController.Instance.ARDisabled = false;
			hotRect = new Rect(x, y, width, height);
			if(displayObject == null){
				displayObject = ARPagesController.Instance.CreateHotObject(src, hotRect, key);
			}
			parentNode = ARPagesController.Instance.pageTree.GetParentNode(this);
		}
		protected override Status OnUpdate ()
		{
			if(isSelected){
				Status status = base.OnUpdate ();
				if (status == Status.Success) {
					if(parentNode is Group){
						(parentNode as Group).OnComplete(tag);
					}
					// Under an IReadSelect parent, or when kind is 1, the button finishes;
					// otherwise it resets and re-enables so it can be tapped again.
					if(parentNode  is IReadSelect || kind==1)
					{
						return Status.Success;
					}else{
						this.Reset ();
						this.SetDisabled(false);
					}

				}
			}
			return Status.Running;
		}
		public override void Reset ()
		{
			DebugLogManager.DebugInfo ("ARButton Reset src=" + src);
			foreach (Node _node in this.children) {
				_node.Reset ();
			}
			isSelected = false;
			stoped = false;
			mainNodeStoped = false;
			// Under an IReadSelect parent, Reset keeps the current disabled flag, so a button
			// already clicked stays unclickable when a sibling's click resets it.
			if(!(parentNode is IReadSelect)){
				this.SetDisabled(false);
			}
			base.Reset ();
		}

		public void OnClick ()
		{
			if (disabled) {
				return;
			}
			DebugLogManager.DebugInfo ("ARButton OnClick");

			if (isSelected) {
				this.Reset ();
			}
			isSelected = true;
			//通知父节点自己被选中
			if (parentNode is IReadSelect) {
				(parentNode as IReadSelect).OnSelect (this);
			}

			if(kind ==1 && displayObject!=null){
				displayObject.SetActive(false);
			}
			// From here on, OnClick returns at once until Reset or SetDisabled(false) clears the
			// flag.
			this.SetDisabled(true);
			OtherReset ();
		}

		private void OtherReset ()
		{
			//把同级的ARButton节点重置

			ARPagesController.Instance.pageTree.SiblingsAction (this, (Node node) => {
				if (node is ARButton && node != this) {
					node.Reset ();
				}
			});
		}
		public void SetDisabled(bool b)
		{
			disabled = b;
		}

		public void SetVisible(bool b)
		{
			if (displayObject!=null){
				displayObject.SetActive(b);
			}
		}
	}
}
