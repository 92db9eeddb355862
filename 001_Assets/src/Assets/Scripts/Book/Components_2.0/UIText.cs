/*
 * Shows a configured string as a centred rich-text UI label once the node starts, placing it at
 * (x, -y), fixing its height and stretching it to the canvas width. Reset also runs OnExit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BookReader
{
    public class UIText : ViewNode
    {
        public string text;
        public int fontSize = 32;
        public int height = 100;

        public UIText()
        {
            NodeName = this.GetType().Name;
        }

        protected override void OnStart()
        {
            base.OnStart();

            DebugLogManager.DebugInfo("text = " + text);

            // The stored text holds the HTML space entity and the two-character sequence
            // backslash-n. Both become a plain space and a real line break before display.
            var displayText = ARReadController.Instance.AddUIText(text.Replace("&nbsp;", " ").Replace("\\n", "\n"), x, -y);
            displayObject = displayText.gameObject;
            displayText.font = Font.CreateDynamicFontFromOSFont("Arial",12);
            displayText.fontSize = fontSize;
            displayText.supportRichText = true;
            displayText.alignment = TextAnchor.MiddleCenter;
            displayText.rectTransform.SetHeight(height);

            CanvasSizeManager.Instance.Init();
            RectTransform rectTr = displayText.GetComponent<RectTransform>();
            ImageEffectManager.Instance.GetCenterData(center,rectTr,x,y);
            displayText.rectTransform.sizeDelta = new Vector2(CanvasSizeManager.Instance.GetCanvasWidth(),displayText.rectTransform.sizeDelta.y);
        }

        public override void Reset()
        {
            base.Reset();

            OnExit();
        }
    }
}
