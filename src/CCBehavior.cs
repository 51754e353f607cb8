using System;
using TabTale;

// Notes when the player leaves the app, which is how long-away rewarded-ad unlocks expire.
public class CCBehavior : GameView
{
	[Inject]
	public GameRecordStateModel recordStateModel { get; set; }

	void OnApplicationPause(bool pPause)
	{
		if (pPause)
		{
			recordStateModel.CloseAppTime = DateTime.Now;
		}
	}

	void OnApplicationQuit()
	{
		recordStateModel.CloseAppTime = DateTime.Now;
	}
}
