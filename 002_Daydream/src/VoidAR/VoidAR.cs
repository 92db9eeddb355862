/*
 * Wraps a native AR tracking library behind a single shared object and turns its per-frame results
 * into Unity camera, background and marker transforms. The constructor picks a platform helper
 * (Android, iOS or default), and every native call goes through it. `init` must run first: it sets
 * the field of view, places the background quad, creates the background textures, opens the camera
 * and starts capture. Each later `update` then runs `updateTracking` while the state is
 * `E_Tracking`. Targets are kept in `mMarkers`, keyed by marker path and matched against names
 * that native code returns. Native messages wait in the static `mMessageList` until `VoidARBase`
 * drains it.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class VoidAR
{
	/// <summary>
	/// Each entry is a {code, message} pair added by `OnNativeMessageReceived`; `VoidARBase.Update`
	/// dispatches all queued entries and then clears the list once per frame.
	/// </summary>
	public static List<string[]> mMessageList = new List<string[]>();
	private bool isCameraMirror = false;
	private bool isFrontCamera = false;
	private static VoidAR instance;
	/// <summary>
	/// Per-target record stored in `mMarkers`. `find` is reset to false at the start of each
	/// image-tracking frame, set true when native results name this target, and then passed to
	/// `marker.SetActive`.
	/// </summary>
	public class MarkerMap
	{
		public GameObject gameObject;
		public IMarker marker;
		public bool find = false;

	}
	
	/// <summary>
	/// `VoidARBase.AddTargetsNew` sets `Absolute` off-device, where it prefixes the path with
	/// `streamingAssetsPath`; the value is cast to int for `AddImageTarget`.
	/// </summary>
	public enum StorageType
	{
		Assets,
		Absolute
	}
	
	/// <summary>
	/// Only `E_Init` (which moves straight to `E_Tracking`) and `E_Tracking` do work in `update`;
	/// every other state leaves the frame untouched.
	/// </summary>
	public enum EState
	{
		E_Init,
		E_Tracking,
		E_Lost,
		E_CameraNotOpened,
		E_Error,
	};
	
	public EState state;
	private float fov;
	/// <summary>
	/// Filled by `GetMatchResult` every frame and allocated in `init` with 100 + 30 + 30 = 160
	/// entries. `getMatrix(j, ...)` reads the j-th pose, and markerless mode reads entries 17 to 19
	/// as a 3D position.
	/// </summary>
	private double[] vmMatrixData;
	private GameObject backGround;
	private Texture2D bgTexture1;
	private Texture2D bgTexture2;
	private Vector3 bgscale;
	private float aspectRatio;
	/// <summary>
	/// Sequential layout keeps the field order fixed. `width` and `height` are written by native
	/// `InitBGTexture`, and the second texture is built at half of both.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	private struct ExternalTextureDesc
	{
		public IntPtr tex1;
		public IntPtr tex2;
		public int width;
		public int height;
	};
	
	private int markerType;
	private ExternalTextureDesc externalTexture;
	
	// 外部公開API。
	public enum MarkerType
	{
		ImageType = 0,
		BinaryType = 1,
	}
	private IVoidARHelper _helper;
	public IVoidARHelper helper
	{
		get { return _helper; }
	}

	private VoidARBase mVoidARBase;
	/// <summary>
	/// Looked up on `Camera.main` on first use and cached afterwards; `GetComponent` yields null
	/// when the main camera has no `VoidARBase`, so markerless tracking callbacks need one there.
	/// </summary>
	public VoidARBase arbase
	{
		get
		{
			if (mVoidARBase == null)
				mVoidARBase = Camera.main.GetComponent<VoidARBase>();
			return mVoidARBase;
		}
	}

	//Matching結果表示。
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void MatchingResultDelegate(int result);
	static void CallBackFunction(string str)
	{
		 
	}

	static void ShapeMatchingCallBack(int success)
	{
	}
	
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void NativeCallback(string code, string message);
	
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate void MyDelegate(string str);
	
	//nativeに渡したdelegate。GCに回収されないように保持する。
	private static NativeCallback nativeCallback;
	private static MyDelegate debugCallback;
	
	/// <summary>
	/// Keyed by `marker.GetPath()`; every add path skips keys already present, so the first
	/// registration for a path wins.
	/// </summary>
	private Dictionary<string, MarkerMap> mMarkers = new Dictionary<string, MarkerMap>();
	
    /// <summary>
    /// Private so instances come only from `GetInstance`; the helper is chosen once here, and
    /// editor or desktop runs get the default helper.
    /// </summary>
    private VoidAR()
	{
		if (Application.platform == RuntimePlatform.Android)
        {   
            _helper = new VoidARAndroidHelper();
        }
		else if(Application.platform == RuntimePlatform.IPhonePlayer)
		{	
            _helper = new VoidARiOSHelper();
        }
		else
		{	
            _helper = new VoidARDefaultHelper();
        }
	}
	
    /// <summary>
    /// Creates the object on the first call and returns that same object afterwards, so the
    /// platform helper stays fixed for the life of the process.
    /// </summary>
    public static VoidAR GetInstance()
    {
        if (instance == null)
            instance = new VoidAR();
			
        return instance;
    }
	
    //テストに利用のため、誰も利用しません。
    public void setShapeMatchLevel(int lvl)
    {
        helper.SetShapeMatchLevel(lvl);
    }
	
    /// <summary>
    /// `VoidARBase.Awake` calls this only on Android, which is the platform where the constructor
    /// stored a `VoidARAndroidHelper`, so the cast there yields the Android helper.
    /// </summary>
    public void SetNativeCallback()
    {
        Debug.Log("NativeCallback 11");
        nativeCallback = OnNativeMessageReceived;
        Debug.Log("NativeCallback 22");
        IntPtr nativeCallbackPtr = Marshal.GetFunctionPointerForDelegate(nativeCallback);
        Debug.Log("NativeCallback 33 = " + nativeCallbackPtr);
		((helper as VoidARAndroidHelper)).setNativeCallback(nativeCallbackPtr);
        Debug.Log("NativeCallback 44");
    }

	private int isReplaceObject = 1;

    //nativeから受け取る値にお返し。
    static void OnNativeMessageReceived(string code, string message)
    {
        Debug.Log("OnNativeMessageReceived code=" + code + " message = " + message);
	 	
	    string[] m = {code, message};
		mMessageList.Add(m);
		Debug.Log("OnNativeMessageReceived push");
    }
	int markerlessErrorCode;
	
	//VoidARSDKを初期化。
	public void init(int cameraIndex, int _markerType, bool extensionTracking, int trackmax, bool isMirror, float sceneScale)
    {
        helper.Init(_markerType, extensionTracking, trackmax, isMirror, sceneScale);
        markerType = _markerType;

        float x = 0f, y = 0f;

        helper.GetFOV(Screen.width, Screen.height, ref fov, ref x, ref y);
        Camera.main.fieldOfView = fov * 180 / (float)Math.PI;
        // Only in the editor, where the constructor created the default helper, does native debug
        // output get routed to `CallBackFunction`.
        if (Application.isEditor)
        {
            debugCallback = CallBackFunction;
            IntPtr debugCallbackDelegatePtr
                = Marshal.GetFunctionPointerForDelegate(debugCallback);
            (helper as VoidARDefaultHelper).SetDebugLog(debugCallbackDelegatePtr);
        }
        
        // The main camera must have at least one child; its first child is used as the quad that
        // shows the camera image.
        backGround = Camera.main.transform.GetChild(0).gameObject;
        backGround.GetComponent<Renderer>().enabled = true;
        backGround.transform.localPosition = new Vector3(0, 0, Camera.main.farClipPlane - 10);
        // `x` and `y` are the extents per unit of distance, so multiplying by the quad's depth
        // makes it fill the view. With `farClipPlane` 1000 the depth is 990, and x = 0.8 gives a
        // width of 792. The negative y flips the image vertically.
        y *= backGround.transform.localPosition.z;
        x *= backGround.transform.localPosition.z;
        backGround.transform.localScale = new Vector3(x, -y, 1);
        
        initBGTexture();

        // 160 doubles; the buffer is reused every frame by `GetMatchResult`.
        vmMatrixData = new double[100 + 30 + 30];
        int opened = 0;
        OpenCamera(cameraIndex, ref opened);
        isCameraMirror = isMirror;
        StartCapture();
        // Setting `E_Tracking` here makes the very next `update` call run `updateTracking`.
        state = EState.E_Tracking;
    }
        
	// BackGroundのテクスチャを生成
    private void initBGTexture()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            int tex1 = 0;
            int tex2 = 0;
            // Native returns texture ids as ints; they are widened to `IntPtr` because
            // `CreateExternalTexture` takes a native handle.
            helper.InitBGTexture(ref tex1, ref tex2, ref externalTexture.width, ref externalTexture.height);
            externalTexture.tex1 = (IntPtr)tex1;
            externalTexture.tex2 = (IntPtr)tex2;
            bgTexture1 = Texture2D.CreateExternalTexture(externalTexture.width, externalTexture.height, TextureFormat.RGBA32, false, false, externalTexture.tex1);
            bgTexture1.filterMode = FilterMode.Bilinear;
            bgTexture1.wrapMode = TextureWrapMode.Clamp;

            bgTexture2 = Texture2D.CreateExternalTexture(externalTexture.width / 2, externalTexture.height / 2, TextureFormat.Alpha8, false, false, externalTexture.tex2);
            bgTexture2.filterMode = FilterMode.Bilinear;
            bgTexture2.wrapMode = TextureWrapMode.Clamp;

	
            backGround.GetComponent<Renderer>().material.shader = Shader.Find("Unlit/YUV420");
            backGround.GetComponent<Renderer>().material.SetTexture("Yp", bgTexture1);
            backGround.GetComponent<Renderer>().material.SetTexture("CbCr", bgTexture2);
        }
        else
        {
            // Only the size outputs are used here; the texture is filled each frame in
            // `updateTracking` through `SetPixels32`.
            int mTempNativeTexId = 0;
            int mTempTexLength = 0;
            helper.InitBGTexture(ref mTempNativeTexId, ref mTempTexLength, ref externalTexture.width, ref externalTexture.height);
            bgTexture1 = new Texture2D(externalTexture.width, externalTexture.height, TextureFormat.RGBA32, false);
            bgTexture1.filterMode = FilterMode.Bilinear;
            bgTexture1.wrapMode = TextureWrapMode.Clamp;
        }
    }
	
    public bool isMarkerExist(string name)
    {
        return mMarkers.ContainsKey(name);
    }
	
    //クラウドターゲットを取得。
    public void addCloudTarget(IMarker m, GameObject obj)
    {
        MarkerMap mm = new MarkerMap();
        mm.gameObject = obj;
        mm.marker = m;
        if (!mMarkers.ContainsKey(m.GetPath()))
        {
            mMarkers.Add(m.GetPath(), mm);
		}
    }
	
    //カメラを開く.
    public void OpenCamera(int cameraIndex, ref int opened)
    {
        bool ret = helper.OpenCamera(cameraIndex, 800, 480, 0);
        if (ret)
        {
            opened = 1;
        }
        else
        {
            opened = 0;
        }
        if (Application.isMobilePlatform)
        {	
            isFrontCamera = (cameraIndex == 1);
        }
        else
        { 
            isFrontCamera = false;
        }
    }
    //カメラを閉じる。
    public void CloseCamera()
    {
        helper.CloseCamera();
    }
	
    public void StartCapture()
    {
        helper.StartCapture();
    }
    public void StopCapture()
    {
        helper.StopCapture();
    }

    //ネットワーク状態を確認。
    public bool checkNet()
    {
        return helper.HasNetworkConnection();
    }
    //Captureを停止。
    public void stopCapture()
    {
        helper.StopCapture();
    }
    //取得したResourceを開放。
    public void unloadResource()
    {
        helper.UnloadResource();
        mMarkers.Clear();
    }
    //毎フレーム実行する処理。
    public int update()
    {
        switch (state)
        {
            case EState.E_Init:
                state = EState.E_Tracking;
                break;
            case EState.E_Tracking:
                updateTracking();
                break;
            case EState.E_Lost:
                break;
            case EState.E_CameraNotOpened:
                break;
        }
        return 0;
    }
    //マッチング開始。
    public void match()
    {
        helper.Match();
    }
    //はじめのImageターゲットを判定するように。
    public void reset()
    {
        helper.Reset();
    }
    //トラッキング状態を取得。
    public int getTrackStatus()
    {
        return helper.GetTrackingStatus();
    }
    //形状マッチングのImageターゲットを取得
    public void addCurrentShapeImageTarget(ref int success, byte[] name, int tracking)
    {
        helper.AddShapeImageTarget(ref success, name, tracking);
    }

    //トラッキングの処理。
    void updateTracking()
    {	
		float x = 0f, y = 0f;

		helper.GetFOV(Screen.width, Screen.height, ref fov, ref x, ref y);
        Camera.main.fieldOfView = fov * 180 / (float)Math.PI;
        backGround.transform.localPosition = new Vector3(0, 0, Camera.main.farClipPlane - 10);
		y *= backGround.transform.localPosition.z;
        x *= backGround.transform.localPosition.z;
		bgscale = new Vector3(x, -y, 1);
		backGround.transform.localScale = bgscale;
		
        // `detectCount` stays -1 and `matchingCameraType` stays -1 unless native code overwrites
        // them; a -1 camera type hides the background below.
        int detectCount = -1;
        const int maxModelViewMatrix = 10;
        int matchingCameraType = -1;
        int[] dicStatus = new int[maxModelViewMatrix];
        int textureWidth = externalTexture.width;
        int textureHeight = externalTexture.height;
        int shapeImagesStrSize = 1024;
        // Native writes comma-separated entries of the form `name|x|y` into this 1024-byte buffer,
        // and the whole buffer is decoded as UTF-8.
        byte[] shapeImagsStr = new byte[shapeImagesStrSize];
        if (Application.isMobilePlatform)
        {
            helper.GetMatchResult(IntPtr.Zero, ref textureWidth, ref textureHeight, ref matchingCameraType, vmMatrixData,
                shapeImagsStr, ref detectCount, dicStatus);
        }
        else
        {
            // Desktop path: native copies camera pixels into this width×height buffer, which is
            // pinned so the GC cannot move it during the call. It is uploaded to `bgTexture1` and
            // then unpinned.
            Color32[] colors = new Color32[externalTexture.width * externalTexture.height  ];
			
			var imageHandle = GCHandle.Alloc(colors, GCHandleType.Pinned);
            helper.GetMatchResult(imageHandle.AddrOfPinnedObject(), ref textureWidth, ref textureHeight, ref matchingCameraType, vmMatrixData, 
				shapeImagsStr, ref detectCount, dicStatus);
            
			bgTexture1.SetPixels32(colors);
            
			bgTexture1.Apply(false);
			backGround.GetComponent<Renderer>().material.mainTexture = bgTexture1;
			
			imageHandle.Free();
        }
        String recStr = System.Text.Encoding.UTF8.GetString(shapeImagsStr);
        char[] sep = { ',' };
        String[] strList = recStr.Split(sep);
        char[] markSep = {'|'};

        if (matchingCameraType == -1)
        {
            backGround.GetComponent<Renderer>().enabled = false;
        }
        else
        {
            backGround.GetComponent<Renderer>().enabled = true;
        }

        Matrix4x4 BGM = Matrix4x4.identity;
        // Types 0 and 2 show the image rotated 90°, and type 2 also negates both scale axes and
        // turns `BGM` the opposite way. Type 1 uses no rotation, and any other type negates both
        // axes with a -180° `BGM`.
        if (matchingCameraType == 0 || matchingCameraType == 2)
        {
            if (matchingCameraType == 0)
            {
                backGround.transform.localScale = bgscale;
            }
            else
            {
                backGround.transform.localScale = new Vector3(-bgscale.x, -bgscale.y, 1);
            }

            // Back camera: sign = -1, so the quad turns -90°, and `BGM` is -90° for type 0 and
            // +90° for type 2. The front camera swaps these signs.
            int sign = -1;

            if (isFrontCamera)
                sign = 1;
            backGround.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90 * sign));

            Quaternion bgRotation = new Quaternion();

            if (matchingCameraType == 0)
            {
                bgRotation.eulerAngles = new Vector3(0, 0, 90 * sign);
            }
            else
            {
                bgRotation.eulerAngles = new Vector3(0, 0, -90 * sign);
            }

            BGM = Matrix4x4.TRS(new Vector3(0, 0, 0), bgRotation, new Vector3(1, 1, 1));
        }
        else
        {
            if (matchingCameraType == 1)
            {
                backGround.transform.localScale = bgscale;
            }
            else
            {
                backGround.transform.localScale = new Vector3(-bgscale.x, -bgscale.y, 1);

                Quaternion bgRotation = new Quaternion();
                bgRotation.eulerAngles = new Vector3(0, 0, -180);
                BGM = Matrix4x4.TRS(new Vector3(0, 0, 0), bgRotation, new Vector3(1, 1, 1));
            }

            backGround.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }
        
        
        // Mirrors Y to match the negated Y scale of the background quad.
        Matrix4x4 BGT = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(1, -1, 1));

        Matrix4x4 BGA = new Matrix4x4();
        // The camera moves only when exactly one detection is reported. Its pose is the inverse of
        // `BGM·BGT·CM·BGA`, where `BGA` turns -90° about X and 180° about Z and negates Z.
        if (markerType == (int)VoidARBase.EMarkerType.Markerless)
        {
            int match_markerCount = detectCount;

            if (match_markerCount == 1)
            {
				Quaternion xq = new Quaternion();
				xq.eulerAngles = new Vector3(-90, 0,180);
				BGA = Matrix4x4.TRS(new Vector3(0,0,0),xq,new Vector3(1, 1, -1));

				Matrix4x4 _CM = new Matrix4x4();
		        VoidARUtils.getMatrix(0, vmMatrixData, ref _CM);
				
				Matrix4x4 camera_mat1 = BGM * BGT * _CM  * BGA;
				camera_mat1 = camera_mat1.inverse;
				
				Camera.main.transform.position = VoidARUtils.GetPosition (camera_mat1);
				Camera.main.transform.rotation = VoidARUtils.GetRotation(camera_mat1);		        	
				Camera.main.transform.localScale = VoidARUtils.GetScale(camera_mat1);
					
					double s = vmMatrixData[16];
		
					// Entries 17, 18 and 19 become the x, y and z of the 3D position, with w = 1,
					// handed to `VoidARBase.Set3DPos`.
					int vmStart = 16 + 1;
					
					float drawpos1 =  (float)vmMatrixData[vmStart++];
					float drawpos2 = (float)vmMatrixData[vmStart++];
					float drawpos3 =   (float)vmMatrixData[vmStart++];
					
					Vector4 newPos = new Vector4(drawpos1,drawpos2,drawpos3,1);
					
					arbase.Set3DPos(newPos);
					
				 }
				 // Called every frame with the count; `VoidARBase.UpdateTracking` reacts only when
				 // the value differs from the previous one.
				 arbase.UpdateTracking(match_markerCount);
        }
        else if (markerType == (int)VoidARBase.EMarkerType.Image)
        {
            // `BGA` turns -90° about X; the back camera also negates Z, and the front camera
            // leaves it unscaled.
            Quaternion xq = new Quaternion();
            xq.eulerAngles = new Vector3(-90, 0, 0);
            if (isFrontCamera)
            {
                BGA = Matrix4x4.TRS(new Vector3(0, 0, 0), xq, new Vector3(1, 1, 1));
            }
            else
            {
                BGA = Matrix4x4.TRS(new Vector3(0, 0, 0), xq, new Vector3(1, 1, -1));
            }

			// The first matched target with a GameObject anchors the scene: the camera is placed
			// at the inverse of its model-view and the object sits at the origin. Later targets
			// are placed relative to it.
			bool firstMarkerPlaced = false;
			Matrix4x4 modelViewMat = Matrix4x4.identity;
			
			
			foreach(var i in mMarkers)
			{
				i.Value.find = false;
			}
			
				
			// Entry j of the name list pairs with pose j in `vmMatrixData`. The inner loop looks
			// for the map key equal to the trimmed name and breaks after the first hit.
			for (int j = 0; j < strList.Length; j++)
            {
                Matrix4x4 _CM = new Matrix4x4();
		        VoidARUtils.getMatrix(j, vmMatrixData, ref _CM);
				foreach( var k in mMarkers)
				{
					String[] results = strList[j].Split(markSep);
                	if (results.Length >= 2)
	                {
                    	String markName = results[0];
	                    int markX = 0;
	                    int markY = 0;

                    	// `TryParse` leaves 0 when parsing fails, so an unparsable size becomes
                    	// (0, 0).
                    	int.TryParse(results[1], out markX);
	                    int.TryParse(results[2], out markY);
	                    if (System.String.Equals(k.Key.Trim(), markName.Trim()))
	                    {
	                        k.Value.marker.Size = new Vector2(markX, markY);
	                        k.Value.find = true;					
						// A target without a GameObject still counts as found, so
						// `SetActive(true)` runs, but it cannot act as the anchor.
						if(k.Value.gameObject != null)
						{
							if(!firstMarkerPlaced)
							{
								firstMarkerPlaced = true;
								_CM = BGM * BGT * _CM * BGA;
								modelViewMat = _CM;
								Matrix4x4 cameraMatrix = _CM.inverse;
								Camera.main.transform.position = VoidARUtils.GetPosition(cameraMatrix);
								Camera.main.transform.rotation = VoidARUtils.GetRotation(cameraMatrix);
	                        
								
								k.Value.gameObject.transform.localPosition = new Vector3(0, 0, 0);
								k.Value.gameObject.transform.eulerAngles = new Vector3(0, 0, 0);
							}
							else
							{
								_CM = BGM * BGT * _CM * BGA;
								// For example, if the first target's model-view is M1 and this
								// one's is M2, the local pose is M1⁻¹·M2, its offset in the
								// anchor's frame.
								_CM = modelViewMat.inverse * _CM ;
								k.Value.gameObject.transform.localPosition = VoidARUtils.GetPosition(_CM);
								k.Value.gameObject.transform.localRotation = VoidARUtils.GetRotation(_CM);
							}
							
							
                        	
	                        float markerScaleX = 1;
	                        float markerScaleY = 1;
	                        float markerScaleZ = 1;

	                        // The front camera negates Z in both branches, and a mirrored camera
	                        // negates X, so the objects match the flipped image.
	                        if (isFrontCamera)
	                        {
	                                if (matchingCameraType == 0 || matchingCameraType == 2)
	                                {
	                                    markerScaleZ *= -1;
	                                }
	                                else
	                                {
	                                    markerScaleZ *= -1;
	                                }
	                        }
	                        if (isCameraMirror)
	                        {
	                            markerScaleX *= -1;
	                        }
							
							k.Value.gameObject.transform.localScale = new Vector3(markerScaleX, markerScaleY, markerScaleZ);
							
						}
	                        break;
	                    }
                	}
				}
            }
			
			// Runs for every registered target, so any target absent from this frame's results is
			// deactivated.
			foreach(var i in mMarkers)
			{
				i.Value.marker.SetActive(i.Value.find);
			}
        }
		{ // Camera.main.transform.localScale。
			float cameraScaleX = 1;
			float cameraScaleY = 1;
			float cameraScaleZ = 1;
			
            if (isFrontCamera)
            { 
            		if (matchingCameraType == 0 || matchingCameraType == 2)
	                {
	                    cameraScaleX *= -1;
	                }
	                else
	                {
	                    cameraScaleX *= -1;
	                }
            }
			
			Camera.main.transform.localScale = new Vector3(cameraScaleX, cameraScaleY, cameraScaleZ);
		}
    }
	
    //クラウドから取得。
    public byte[] getCloudInfo(ref string url, ref string name, ref string matadata, 
		                            ref int cloudCode, ref int width, ref int height)
    {
        char[] separator = { '\0' };
        byte[] targetURLBuf = new byte[1024];
        byte[] targetNameBuf = new byte[1204];
        byte[] targetMetadataBuf = new byte[1024];
        url = "";
        name = "";
        matadata = "";
        byte[] imageData = helper.GetNewCloudTarget(ref cloudCode, targetURLBuf, targetNameBuf, targetMetadataBuf, ref width, ref height);
		
		if(cloudCode == 0)
		{
			
			url = System.Text.Encoding.UTF8.GetString(targetURLBuf);
			name = System.Text.Encoding.UTF8.GetString(targetNameBuf);
        	matadata = System.Text.Encoding.UTF8.GetString(targetMetadataBuf);
		
			String[] urlParts = url.Split(separator);
			String[] nameParts = name.Split(separator);
			String[] metadataParts = matadata.Split(separator);

			url = urlParts[0];
			name = nameParts[0];
			matadata = metadataParts[0];
		}
        return imageData;
    }
  
	//user情報を設定。
    public void setUser(string accessKey, string sercetKey, bool useCloud, Uri uri)
    {
		if(useCloud && uri != null)
		{
			helper.SetUser(accessKey, sercetKey, 1, 1, uri.Host, uri.Port, uri.AbsolutePath);
		}
		else
		{
        	helper.SetUser(accessKey, sercetKey, useCloud == true ? 1 : 0, 0, "", 0,"");
		}
    }
	
    private void useExentsionTracking(bool use)
    {
        helper.EnabledExtensionTracking(use);
    }
	
    //ターゲットを追加。
	public void addTargetNew(IMarker marker)
    {
		if(marker is UnityEngine.Component)
		{
			GameObject go = (marker as UnityEngine.Component).gameObject;
			addTargetNew(marker, go);
		}
		else
		{
			addTargetNew(marker, null);
		}
    }	
    //ターゲットを追加。
	public void addTargetNew(IMarker marker, GameObject ownerObject)
    {
		string path = marker.GetPath();
		if(Path.GetExtension(path) == ".jpg")
		{
			helper.AddImageTarget(marker.GetPath(), (int)marker.storageType);
		}
		else
		{
			helper.AddImageBinaryTarget(path);
		}
		
       	string key = marker.GetPath();
	    if(!isMarkerExist(key))
		{
			MarkerMap map = new MarkerMap();
			map.gameObject = ownerObject;
			map.marker = marker;
	        mMarkers.Add(key, map);
		}
    }	
	
    //ターゲットを追加。
    public void addTargets(List<IMarker> markerList)
    {
        addTargets(markerList, null);
    }	
    //ターゲットを追加。
	public void addTargets(List<IMarker> markerList, GameObject ownerObject)
    {
        foreach (var marker in markerList)
        {
			addTargetNew(marker, ownerObject);
        }
        helper.FinishAddImageTargets();
    }

    public void FinishAddImageTarget()
    {
        helper.FinishAddImageTargets();
    }

    //ターゲットをキャッシュに保存。
    public void saveImageTargetDescriptor(String path)
    {
        helper.saveImageTargetDescriptor(path);
    }

    //ターゲットを削除。
    public void removeTarget(String targetName)
    {
		GameObject.DestroyImmediate(mMarkers[targetName].gameObject);
		mMarkers.Remove(targetName);
        helper.RemoveImageTarget(targetName);
    }
    //マーカレスを開始。
	public void startMarkerlessTracking()
	{
		helper.StartMarkerlessTracking(ref markerlessErrorCode);
		isReplaceObject = 1;
	}
   
	/// <summary>
	/// Passing -1 makes `VoidARBase` deactivate the markerless children when its last state was
	/// something else.
	/// </summary>
	public void resetMarkerless()
    {
		helper.ResetMarkerless(ref markerlessErrorCode);
		isReplaceObject = 1;
		arbase.UpdateTracking( -1 );
    }
	
    //プロファイル情報開始。
    public void startProfile()
    {
        helper.StartProfile();
    }

    //プロファイル情報終了。
    public void stopProfile()
    {
        helper.StopProfile();
    }
	
    /// <summary>
    /// The stored flag is read by `updateTracking`, which negates each marker's X scale while it is
    /// set.
    /// </summary>
    public void SetCameraMirror(bool isMirror)
    {
        isCameraMirror = isMirror;
        helper.SetCameraMirror(isMirror);
    }

    public void setAPPKey(string appKey, ref int result)
    {
        helper.SetAPPKey(appKey, ref result);
    }
}
