/*
 * Runs the base session-start command only when GameData allows showing session start.
 */
using strange.extensions.command.impl;
using UnityEngine;
using TabTale;





public class GameSessionStartCommand : TabTale.ShowSessionStartCommand
{
   

	public override void Execute()
	{
		bool sessionStart = GameData.Instance.ShouldShowSessionStart;

		if(sessionStart)
		{
			base.Execute();
		}
	}
}
