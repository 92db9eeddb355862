/*
 * Plays sprite-frame animation. OnInit parses `data` as "action,frame,frame|action,..." into a
 * frame list per action and loads every distinct sprite, including the base `src`, asynchronously.
 * OnUpdate shows `src` once it has loaded and then advances the current action's frame every
 * `delay` seconds, wrapping around. SetAction switches the action and resets the frame index.
 */
using System;
using UILib;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace BookReader
{
    /// <summary>
    /// Frames Animator
    /// </summary>
    public class FramesAnimator:ViewNode
    {
        //Resource name
        public string src;
        //data
        public string data;
        /// <summary>
        /// Maps each action name to its ordered frame sprite names.
        /// </summary>
        private Dictionary<string,string[]> ainmMap;
        private Dictionary<string,Sprite> spriteMap;
        
        private Image mImage;
        private int frameIndex;
        private int frameCount;
        private float startTime;
        private string currActionName;
        public float delay = 0.3f;

        public override void OnInit()
        {
            base.OnInit();
            ainmMap = new Dictionary<string,string[]>();
            spriteMap = new Dictionary<string,Sprite>();
            // src is added so it loads together with the frames.
            spriteMap.Add(src,null);
            //move,move1,move2|lose,lose1,lose2
            string[] actionAry = data.Split('|');
            foreach (var item in actionAry)
            {
                string[] parts = item.Split(',');
                // For example, "move,move1,move2" maps "move" to ["move1", "move2"].
                string[] frameNames = new string[parts.Length-1];
                for(int i=1;i<parts.Length;i++)
                {
                    string img = parts[i];
                    if(!spriteMap.ContainsKey(img))
                        spriteMap.Add(img,null);
                    frameNames[i-1] = img; 
                }
                ainmMap.Add(parts[0],frameNames);
            }
            foreach (var item in spriteMap)
            {
                string img = item.Key;
                ARReadController.Instance.LoadSprite(img,true,(Sprite sprite)=>{
                    spriteMap[img]=sprite;
                });
            }
            lastStatus = Status.Running;
        }

        protected override void OnStart()
        {
            if(displayObject == null)
            {
                mImage = ARReadController.Instance.CreateUIImage();
                displayObject = mImage.gameObject;
                RectTransform rect = mImage.GetComponent<RectTransform>();
                // The image is created at y, with an x of half the screen width plus 100 to the
                // left.
                SingletonMonoBehaviour<ImageEffectManager>.Instance.GetCenterData(center,rect,-Screen.width/2-100,y);
                rect.localScale = Vector3.one;
            }
        }

        protected override void OnStop()
        {
            OnExit();
        }

        protected override Status OnUpdate()
        {
            // The base sprite is shown first and sized to its texture. Frame cycling starts on
            // later updates.
            if(mImage != null && mImage.sprite == null && spriteMap[src] != null)
            {
                mImage.sprite = spriteMap[src];
                mImage.GetComponent<RectTransform>().sizeDelta = new Vector2(mImage.sprite.texture.width,mImage.sprite.texture.height);
            }
            else if(!string.IsNullOrEmpty(currActionName) && Time.time-startTime>=delay)
            {
                startTime = Time.time;
                // With 3 frames, the index goes 1, 2, 0, 1 and so on. SetAction does not change
                // the sprite, so frame 0 first appears after a wrap.
                if(frameIndex < frameCount-1)
                {
                    frameIndex++;
                }
                else
                {
                    frameIndex = 0;
                }
                string imgName = ainmMap[currActionName][frameIndex];
                mImage.sprite = spriteMap[imgName];
            }
            return lastStatus;
        }

        public void SetAction(string name)
        {
            currActionName = name;
            startTime = Time.time;
            frameIndex = 0;
            // name must be an action key from data, or the lookup throws.
            frameCount = ainmMap[name].Length;
        }
    }
}
