/*
 * Drives the AR session from a component that `VoidAR` finds on the main camera. On Android,
 * `Awake` checks the camera permission and defers setup until a granted message arrives. `initSDK`
 * configures the shared `VoidAR`, registers every `IMarker` in the scene, starts matching and
 * supplies keys. Each frame, `Update` dispatches queued native messages before it calls
 * `VoidAR.update`. Pausing closes or reopens the camera, destroying the component unloads
 * resources, and `VoidAR` calls back into `UpdateTracking` and `Set3DPos` in markerless mode.
 */
using UnityEngine;
using System;

public class VoidARBase : VoidAREventBehaviour
{
    public enum EMarkerType
    {
        Image = 0,
        Markerless = 1
    };

    //ImageとMarkerlessの切り替え用。
    public EMarkerType markerType = EMarkerType.Image;
    //クラウド利用 or not。
    public bool is_use_cloud = false;
    //TrakingのKey。
	public string accessKey = "";
    //TrakingのKey2。
    public string secretKey = "";
	
    public string appKey = "";
	
    //クラウドの利用 or not。
    public bool privateCloud = false;
    //クラウドのURL。
    public string cloudURL = string.Empty;
	
	public GameObject markerlessParent;

    //形状トラッキングのマッチング度合いを指定。今は誰も使ってない。
    public int shapeMatchAccuracy = 5;

    //カメラのミラーリング。
    public bool isMirror = false;

    //トラッキングON or OFF
    public bool tracking = true;
	
    //同時トラッキング数の設定。
    public int simultaneousTrackingMax = 1;
	
    //Unityの1.0がどのぐらいの大きさを示すのかを表す数字。
    //例えば、sceneScale==100だと、Unityの空間で1は、実際の空間で100を示す。
    public float sceneScale = 1.0f;

    //ARを実行中かを判断。
    private bool isARRunning;

    //SDK初期化をやったということをチェックする。
    private bool isInit;

    //カメラを選んだのかを確認。
    [HideInInspector]
    public int CameraIndex = 0;
	
    /// <summary>
    /// The native callback is installed before the permission check so that the later grant message
    /// can reach the queue. Without permission this returns early, and `OnMessageReceived` runs
    /// `initSDK` on `PERMISSION_GRANTED`.
    /// </summary>
    protected virtual void Awake()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            VoidAR.GetInstance().SetNativeCallback();
            bool permitted = false;
            string permission = "android.permission.CAMERA";
            var helper = (VoidAR.GetInstance().helper as VoidARAndroidHelper);
            helper.checkPermission(permission, ref permitted);
            if (!permitted)
            {
                helper.requestPermission(permission);
                return;
            }
        }
        initSDK();
    }


    /// <summary>
    /// `init` must precede target registration, and `match` follows it. A private cloud URL that
    /// parses as relative is passed as null, so `setUser` sends cloud flag 1 with no host.
    /// </summary>
    private void initSDK()
    {
		VoidAR.GetInstance().init(CameraIndex, (int)markerType, false, simultaneousTrackingMax, isMirror, sceneScale);

		AddTargetsNew();
		
		VoidAR.GetInstance().match();
		
		if (markerType == EMarkerType.Image)
		{
			if (is_use_cloud)
			{
				if (accessKey.Equals("") || secretKey.Equals(""))
				{
                    Debug.LogError("key error");
				}
				else
				{
					Uri url = privateCloud ? new Uri(cloudURL, UriKind.RelativeOrAbsolute) : null;
					VoidAR.GetInstance().setUser(accessKey, secretKey, is_use_cloud,
												(url != null && url.IsAbsoluteUri) ? url : null);
				}
			}
		}

        if (markerType == EMarkerType.Markerless)
        {
            if (is_use_cloud)
            {
                if (string.IsNullOrEmpty(accessKey) || string.IsNullOrEmpty(secretKey))
                {
                    Debug.LogError("Cloud Key error");
                }
                else
                {
                    VoidAR.GetInstance().setUser(accessKey, secretKey, is_use_cloud, null);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(appKey))
                {
                    Debug.LogError("APP Key error");
                }
                else
                {

                   int result= 0;
                    VoidAR.GetInstance().setAPPKey(appKey, ref result);
                    if (result != 1)
                    {
                        Debug.LogError("APP Key error");
                    }
                }
            }
        }
		
		if (markerType == EMarkerType.Markerless)
		{
            // Returning here leaves `isInit` and `isARRunning` false, so `Update` never ticks
            // tracking and `EnableAR` does nothing.
            if (markerlessParent == null)
            {
                Debug.LogError("MarkerlessNode error");
                return;
            }
            currTracking = (ITracking)markerlessParent.GetComponent(typeof(ITracking));
        }
		isARRunning = true;
		isInit = true;
    }

    /// <summary>
    /// Acts only when the requested state differs from the current one; re-enabling reopens the
    /// camera and restarts capture.
    /// </summary>
    public void EnableAR(bool enable)
    {
        if (!isInit)
            return;

        if (isARRunning != enable)
        {
            isARRunning = enable;

            if (enable)
            {
                int opened = 0;
                VoidAR.GetInstance().OpenCamera(CameraIndex, ref opened);
                VoidAR.GetInstance().StartCapture();
            }
            else
            {
                VoidAR.GetInstance().CloseCamera();
            }
        }
    }

    void Update()
    {		
        // Messages are dispatched before the tracking update in the same frame, and the queue is
        // emptied after dispatch.
        foreach(var message in VoidAR.mMessageList)
        {
            OnMessageReceived(message);
        }
        
        VoidAR.mMessageList.Clear();
        if (isARRunning)
            VoidAR.GetInstance().update();
    }

    void OnApplicationPause(bool pause)
    {
        EnableAR(!pause);
    }

    protected virtual void OnDestroy()
    {
        VoidAR.GetInstance().unloadResource();
    }
	
    /// <summary>
    /// Off-device, each marker path is prefixed with `streamingAssetsPath` and marked `Absolute`.
    /// On devices the stored relative path is kept. Native registration is finalized once after the
    /// scan.
    /// </summary>
    private void AddTargetsNew()
    {
				
        GameObject[] objects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
        foreach(var t in objects)
        {
			IMarker marker = (IMarker)t.GetComponent(typeof(IMarker));
			if(marker != null)
			{
				if( Application.platform != RuntimePlatform.IPhonePlayer && 
    	            Application.platform != RuntimePlatform.Android)
				{
	    	    	marker.storageType = VoidAR.StorageType.Absolute;
		    	    marker.SetPath(Application.streamingAssetsPath + "/" + marker.GetPath());
				}					
				VoidAR.GetInstance().addTargetNew(marker);
			}
        }
        VoidAR.GetInstance().FinishAddImageTarget();
    }
	
	/// <summary>
	/// Starts at -1, so the first non-(-1) state from `VoidAR` triggers the child update.
	/// </summary>
	private int lastTrackingState = -1;
	
	private ITracking currTracking;
	
	/// <summary>
	/// Called every frame by `VoidAR`, but it acts only in markerless mode when the code changes.
	/// Children are active only for code 1, so -1 or 0 hides them.
	/// </summary>
	public void UpdateTracking(int stateCode)
	{
		if(markerType == EMarkerType.Markerless && lastTrackingState != stateCode)
        {
            var e = markerlessParent.transform.GetEnumerator();
            bool active = stateCode == 1;
            while (e.MoveNext())
            {
                var t = (Transform)e.Current;
                t.gameObject.SetActive(active);
            }
            if (currTracking != null)
            {
                currTracking.UpdateTracking(stateCode);
                currTracking.SetActive(active);
            }
        }
        lastTrackingState = stateCode;
	}
	
	public void Set3DPos(UnityEngine.Vector4 newPos)
	{
		if(markerType == EMarkerType.Markerless && markerlessParent != null)
		{
			// The `Vector4` converts implicitly to a `Vector3`, dropping w; the rotation is reset
			// so only the position follows native output.
			markerlessParent.transform.localPosition = newPos;
    	    markerlessParent.transform.eulerAngles = new Vector3(0, 0, 0 );
		}
    }
 
    //ネイティブから返された値を受け取る関数。
    //引数は何かの値、データとか入った文字列は全てstringで扱われる。
	public void OnMessageReceived(string[] data)
	{
		string message = data[0];
		string description = data[1];

        if (message == "PERMISSION_GRANTED" && !isInit)
        {
            initSDK();
        }

		DispatchEvent(message, description);
	}
}
