using System;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

// Carries a spa category and whether it was finished.
public class SpaCleanMainPaintSignal : Signal<AssetCategoryType, bool>
{
}

// Clears a spa step's layer: off the face when finished, else what its tool laid on.
public class SpaCleanMainPaintCommand : Command
{
	[Inject]
	public AssetCategoryType categoryType { get; set; }

	[Inject]
	public bool finished { get; set; }

	[Inject]
	public GameMakeupController makeupController { get; set; }

	public override void Execute()
	{
		MakeupStepType step;
		if (!Enum.TryParse(categoryType.ToString().Replace("Spa_", string.Empty), out step))
		{
			return;
		}
		TallenorMakeupPaintKit kit = finished ? makeupController.mMainMakeupKit : makeupController.mSpaKit;
		kit.ClearLayer((int)step);
	}
}
