/*
 * Toggles between two child nodes: the first is active at first and after even clicks, the second
 * after odd ones, and only the active child is ticked. Each click resets the outgoing child and,
 * when other is set, switches the image between src and other. OnInit keeps the node Running.
 */
using UnityEngine.UI;

namespace BookReader
{
    public class SwitchButton: UIButton
    {
        public string other;

        private Node currentChild;
        private bool isNormal = true;

		public SwitchButton() {}

        protected override void ClickHandler()
        {
            isNormal = !isNormal;
            currentChild.Reset();
            currentChild = isNormal ? children[0] : children[1];

            if(!string.IsNullOrEmpty(other))
            {
                Image img = displayObject.GetComponent<Image>();
                ARReadController.Instance.LoadImage(img, isNormal ? src : other, inPackage, null);
            }
        }

        protected override Status OnUpdate()
        {
            currentChild.Tick();
            return lastStatus;
        }

		public override void OnInit()
		{
			base.OnInit();
			lastStatus = Status.Running;
            currentChild = children[0];
			inPackage = true;
		}
	}
}
