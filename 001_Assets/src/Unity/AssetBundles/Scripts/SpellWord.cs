/*
 * Runs a spelling game as a reading step. OnStart marks the controller as in a game, opens the
 * spelling panel and gives it the word source, audio, image and SpellEnd as the finish callback.
 * OnUpdate stays Running until SpellEnd sets status 1, then reports step completion, clears the
 * game flag and succeeds. Reset and Destroy both close the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpellWord : BookReader.ViewNode, IPlay{

	public string src;
	public string audio;

	private SpellWordView spellWordView;

	/// <summary>
	/// -1 until SpellEnd sets it to 1; Reset puts it back to -1.
	/// </summary>
	int status = -1;
	/// <summary>
	/// Passed to the spelling view as it stands; "-1" is the default.
	/// </summary>
	public string image = "-1";

	public SpellWord() {
	}

	protected override void OnStart ()
    {
		ARReadController.Instance.IsEnterGame = true;
        DebugLogManager.DebugInfo("SpellWord  = " + src);
		Singleton<PanelManager>.Instance.OpenPanel(PanelManager.EPanel._EnumPanelSpellWordView, false,false,false);
		spellWordView = ResManager.GetInstance().GetCompentForID<SpellWordView>(PanelManager.EPanel._EnumPanelSpellWordView);
		spellWordView.ShowSpellWord (src, audio , image,SpellEnd);
	}

	protected override BookReader.Status OnUpdate()
	{
		if (status == 0) 
		{
			return BookReader.Status.Failure;
		}
		else if (status == 1) 
		{
			OnPlayExit ();
			ARReadController.Instance.IsEnterGame = false;
			return BookReader.Status.Success;
		} 
		else 
		{
			return BookReader.Status.Running;
		}
	}

	private void SpellEnd()
	{
		status = 1;
	}

	public override void Destroy()
    {
		Singleton<PanelManager>.Instance.ClosePanel(PanelManager.EPanel._EnumPanelSpellWordView);
		base.Destroy();
	}

	public override void Reset()
    {
		base.Reset();
		status = -1;
		Singleton<PanelManager>.Instance.ClosePanel(PanelManager.EPanel._EnumPanelSpellWordView);
	}

	public void OnPlayEnter (){}

	public void OnPlayScore (bool pass){}

	public void OnPlayExit ()
	{
		 ARReadController.Instance.DispatchEvent (ReadEvent.STEP_COMPLETE, flag);
	}
}
