// Stand-in of the VoidAR SDK's VoidARBehaviour: the AR camera component (VoidARBase) as placed on the scene's camera.
public class VoidARBehaviour : VoidARBase
{
    /// <summary>Switches AR on or off using this camera.</summary>
    public void EnableAR(bool enable, int cameraIndex)
    {
        // It is set first because EnableAR opens the camera with CameraIndex.
        CameraIndex = cameraIndex;
        EnableAR(enable);
    }
}
