using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Dayanlu : SingletonMonoBehaviour<Dayanlu>
{
    private Animation anim;

    public Dayanlu()
    {
    }

    private void Awake()
    {
        anim = GetComponent<Animation>();
    }

    public void Play(string animName)
    {
        anim.Play(animName);
        StartCoroutine(WaitPlatDefault());
    }

    IEnumerator WaitPlatDefault()
    {
        yield return new WaitForSeconds(anim.clip.length);
        Play(GlobalVars.DAYANLU_DEFAULT);
    }
}
