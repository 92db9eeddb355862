// Stand-in of the VoidAR SDK's VoidARUtils: reading model-view matrices from the native result and taking them apart.
using UnityEngine;

public static class VoidARUtils
{
    /// <summary>The index-th 4x4 matrix of data (16 doubles each, column-major as OpenGL writes them).</summary>
    public static void getMatrix(int index, double[] data, ref Matrix4x4 m)
    {
        for (int k = 0; k < 16; k++) m[k] = (float)data[index * 16 + k];
    }

    public static Vector3 GetPosition(Matrix4x4 m) { return new Vector3(m.m03, m.m13, m.m23); }

    public static Quaternion GetRotation(Matrix4x4 m)
    {
        return Quaternion.LookRotation(new Vector3(m.m02, m.m12, m.m22), new Vector3(m.m01, m.m11, m.m21));
    }

    public static Vector3 GetScale(Matrix4x4 m)
    {
        return new Vector3(Length(m.m00, m.m10, m.m20), Length(m.m01, m.m11, m.m21), Length(m.m02, m.m12, m.m22));
    }

    private static float Length(float x, float y, float z) { return Mathf.Sqrt(x * x + y * y + z * z); }

    /// <summary>The streaming-assets folder as a URL WWW can load.</summary>
    public static string GetStreamDirForWWW()
    {
        string dir = Application.streamingAssetsPath;
        return dir.Contains("://") ? dir : "file://" + dir;
    }
}
