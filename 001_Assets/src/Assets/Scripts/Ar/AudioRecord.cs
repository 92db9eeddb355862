/*
 * A PlayAudio that first plays its prompt and then records from the first microphone. OnStart
 * opens the recording panel and maps its commands: record, stop, share, and delete to re-record.
 * The step field tracks progress: 0 while the prompt plays, 1 once recording starts, 2 after
 * stopping. OnUpdate reports Success only at step 3. Stopping saves the clip as MP3 under the book
 * and page, uploads it, and plays it back.
 */
using System.IO;
using System.Collections.Specialized;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BookReader
{
	public class AudioRecord:PlayAudio
	{
		private AudioClip clip;
		private int frequency = 44100;
		private int step;
		private RecordingView recordView;
		private string shareURL;


		override protected void OnStart()
		{
			base.OnStart ();

			Singleton<PanelManager>.Instance.OpenPanel((int)ModuleID.RecordingUI,false,false,false);
			recordView = ResManager.GetInstance ().GetCompentForID<RecordingView> ((int)ModuleID.RecordingUI);
			recordView.Init ();
			recordView.callback = (ReaderCommandEnum command) => {
				DebugLogManager.DebugInfo("view command = " + command);
				if(command == ReaderCommandEnum.Record){
					StarRecord();
				}else if(command == ReaderCommandEnum.Stop){
					StopRrecord();
				}else if(command == ReaderCommandEnum.Share){
					WXShare();
				}
				else if(command == ReaderCommandEnum.Delete){//重录
                    step = 0;//还原成功后 在ONUpdate里再开始录音
					base.OnStart();
					// The saved file for this book and page is removed, and OnUpdate starts a new
					// recording after the prompt finishes again.
					DeleteMp3();
				}
			};
		}

		protected override Status OnUpdate()
		{
			if (base.OnUpdate() == Status.Success && step == 0) {
				step = 1;
				StarRecord();
            }
			return step == 3 ? Status.Success : Status.Running;
		}

		public override void Reset()
		{
			base.Reset ();
			step = 0;
		}

		protected override void OnStop() {
			DebugLogManager.DebugInfo("AudioRecord OnStop");
            base.OnStop();
			// Microphone.devices[0] requires at least one recording device, or the indexing
			// throws.
			Microphone.End(Microphone.devices[0]);

			Singleton<PanelManager>.Instance.ClosePanel((int)ModuleID.RecordingUI);
		}

		private void StarRecord(){
			recordView.PlayVoiceEnd ();
			// The clip loops over a 100-second buffer at the output sample rate.
			clip = Microphone.Start(Microphone.devices[0], true, 100, AudioSettings.outputSampleRate);
		}

		private void StopRrecord(){
			float time = 0;
			int position = Microphone.GetPosition(null);
			if ( Microphone.IsRecording(null) ){
				// The position in samples is divided by 44100. For example, 220500 samples gives 5
				// seconds. When not recording, the time is taken as 30. The value is only logged.
				time = (float)position / frequency;
			}else{
				time = 30;
			}
	
			Microphone.End(Microphone.devices[0]);
			if (time < 1) {
				DebugLogManager.DebugInfo("录音时间太短...");
			} else {
				DebugLogManager.DebugInfo("录音时间 : " + time);
			}

			step = 2;
			SaveMp3 ();
			play ();
        }

		private void play(){
			ARPagesController.Instance.PlayAudio (clip);

		}

		private void SaveMp3(){
			byte[] soundBytes = ReaderUtils.ConvertAudioClipToMp3(clip);
			int pageIndex = ARPagesController.Instance.currPageIndex;
			// The path is RecordPath/bookID/pageIndex.mp3, the same one DeleteMp3 builds. Book
			// "B1", page 3 gives RecordPath/B1/3.mp3, so a re-recording overwrites it.
			string path = Path.Combine(FileManager.RecordPath, string.Format ("{0}/{1}.mp3", GlobalVars.currReadBook.bookID, pageIndex));
			FileManager.SaveFile (path, soundBytes);
			Upload (soundBytes);
		}

		private void DeleteMp3(){
			int pageIndex = ARPagesController.Instance.currPageIndex;
			string path = Path.Combine(FileManager.RecordPath, string.Format ("{0}/{1}.mp3", GlobalVars.currReadBook.bookID, pageIndex));
			FileManager.DeleteFile(path);
		}

		private void Upload(byte[] bytes) {
			DebugLogManager.DebugInfo("UploadFile Start data length = " + bytes.Length);
			int pageIndex = ARPagesController.Instance.currPageIndex;
			NameValueCollection param = new NameValueCollection();
			param.Add("book_id",GlobalVars.currReadBook.bookID);
			param.Add("page_no",pageIndex.ToString());
			WWWManager.Instance.UploadFile(GlobalVars.UPLOAD_AUDIO_URL, bytes, param, (WWWResponse response) => {
				if(string.IsNullOrEmpty(response.ErrorText)){
					// Page completion is reported before the reply is parsed. shareURL stays null
					// until an upload succeeds, and WXShare sends whatever it holds.
					string result = response.getData<string>();
					OnSaveSuccess();
			    
			     	JObject dataURL = JsonConvert.DeserializeObject<JObject>(result);
		            shareURL = dataURL["info"].Value<string>();
                    DebugLogManager.DebugInfo ("UploadFile result= " + result+" shareURL="+ shareURL);
				}
				else{
					DebugLogManager.DebugErrorInfo (response.ErrorText);
				}
			});
		}

		private void OnSaveSuccess(){
			ARPagesController.Instance.OnPageReadComplete (false);
			// The share option is shown only once the whole book counts as read.
			if (GlobalVars.currReadBook.ReadAllEnd()) {
				recordView.ShowShare ();
			}
		}
        //分享链接
		private void WXShare(){
			WXShareController.Instance.ShareURL (shareURL,0);
		}
	}
}
