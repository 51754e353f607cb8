using System.Collections.Generic;
using TabTale;

/// <summary>
/// Sits beside every character controller and answers the sound events of its animation clips.
/// </summary>
public class GameAnimtorController : GameView
{
	[Inject]
	public SoundManager soundManager { get; set; }

	/// <summary>
	/// Animation event: plays the named sound.
	/// </summary>
	public void PlayAnimSound(string pSoundName)
	{
		soundManager.PlaySound(new List<string> { pSoundName }, SoundLayer.Main);
	}
}
