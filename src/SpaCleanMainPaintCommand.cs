using System;
using strange.extensions.command.impl;
using strange.extensions.signal.impl;

/// <summary>
/// Carries a spa category and whether it was finished.
/// </summary>
public class SpaCleanMainPaintSignal : Signal<AssetCategoryType, bool>
{
}

/// <summary>
/// A finished spa step takes what it treats off the face: the face kit's layer of the category's
/// MakeupStepType (Spa_Pouch: Pouch, layer 5) is cleared. A step left unfinished takes back what
/// its tool had laid on with the spa kit.
/// </summary>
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
