/*
 * Plays a named clip on this object's Animation and, after that clip's length, switches to the
 * default clip; Play stops coroutines first, so only the latest clip's fallback timer runs.
 */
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
        StopAllCoroutines();
        anim.Play(animName);
        StartCoroutine(WaitPlatDefault(animName));
    }

    IEnumerator WaitPlatDefault(string animName)
    {
        yield return new WaitForSeconds(anim[animName].length);
        Play(GlobalVars.DAYANLU_DEFAULT);
    }
}
