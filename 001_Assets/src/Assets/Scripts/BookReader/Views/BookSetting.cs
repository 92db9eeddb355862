/*
 * Node that holds a background value and tags itself "BookSetting" on init.
 */
using UnityEngine;

namespace BookReader
{
    public class BookSetting : Node
    {
        public string background;

        public BookSetting()
        {
        }

        public override void OnInit()
        {
            base.OnInit();
            tag = "BookSetting";
        }
    }
}
