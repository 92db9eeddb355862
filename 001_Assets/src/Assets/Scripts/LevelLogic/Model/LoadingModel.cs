/*
 * Shared flags that Loading reads for its download indicator.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingModel : Singleton<LoadingModel>
{
    public bool IsDownLoading;
    public Image BookIcon;
    public bool FileIsExit;
}
