/*
 * PlayGif shows an animated GIF from the book's package folder in a RawImage driven by
 * UniGifTexture. OnStart builds the file URL and, only when no display object exists yet, creates
 * the RawImage. It then attaches or reuses a UniGifTexture set to load that URL on start and
 * positions it through ImageEffectManager. OnStop calls OnExit.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace BookReader
{
    public class PlayGif : ViewNode
    {
        public string src;

        private RawImage rawImage;
        private UniGifTexture unigifTexture;

        public PlayGif()
        {
        }

        protected override void OnStart()
        {
            //GIF的播放源必须放在 FileManager.PackagePath 里面播放,
            //GIF的路径要以file:/// 开头
            //拼接GIF文件源,图片只要文件名字就可以了,GIF文件名字需要带上后缀名
            string gifPath = Path.Combine(GlobalVars.LOCAL_FILE_STARTWITH + FileManager.PackagePath,string.Format("{0}/{1}", GlobalVars.currReadBook.bookID, src));
            // On later starts the existing object is kept and the freshly built gifPath goes
            // unused.
            if (displayObject == null)
            {
                rawImage = ARReadController.Instance.AddUIRawImage(null, false);
                unigifTexture = rawImage.GetComponent<UniGifTexture>();
                // An existing UniGifTexture on the image is reused instead of adding a second one.
                if (unigifTexture == null)
                {
                    unigifTexture = rawImage.gameObject.AddComponent<UniGifTexture>();
                }
                unigifTexture.rawImage = rawImage;
                // The URL is set up for loading on start instead of being loaded directly here.
                unigifTexture.loadOnStart = true;
                unigifTexture.loadOnStartUrl = gifPath;

                rawImage.GetComponent<RectTransform>().transform.localScale = Vector3.one;
                SingletonMonoBehaviour<ImageEffectManager>.Instance.GetCenterData(center, rawImage.GetComponent<RectTransform>(), x, y);
                displayObject = rawImage.gameObject;
            }
        }

        protected override void OnStop()
        {
            OnExit();
        }
    }
}
