/*
 * Gathers the distinct tags of every asset in categories whose names start with "Dressup_". It
 * takes one with GetRandomItem as the master property, removes it, and takes the deputy from the
 * rest. The change is then announced.
 */
using System;
using System.Collections.Generic;
using strange.extensions.command.impl;

// Draws a new dress code: two different tags of the dress-up assets.
public class RequestDressCodesCommand : Command
{
	[Inject]
	public GameData gameData { get; set; }

	[Inject]
	public TallenorAssetsManager assetsManager { get; set; }

	[Inject]
	public DressCodesChangeSignal dressCodesChangeSignal { get; set; }

	public override void Execute()
	{
		List<string> tags = new List<string>();
		foreach (AssetCategoryType type in Enum.GetValues(typeof(AssetCategoryType)))
		{
			TallenorDressCategoryConfigHolder category = type.ToString().StartsWith("Dressup_") ? assetsManager.GetTargetCategoryHolder(type) : null;
			if (category == null)
			{
				continue;
			}
			foreach (TallenorAssetsHolder holder in category.assetsHolderList)
			{
				foreach (string tag in holder.tags)
				{
					if (!tags.Contains(tag))
					{
						tags.Add(tag);
					}
				}
			}
		}
		// With one tag the deputy becomes empty. With none, both keep their old values, yet the
		// signal below is still sent.
		if (tags.Count > 0)
		{
			gameData.CurMasterProperty = tags.GetRandomItem();
			tags.Remove(gameData.CurMasterProperty);
			gameData.CurDeputyProperty = tags.Count > 0 ? tags.GetRandomItem() : string.Empty;
		}
		dressCodesChangeSignal.Dispatch();
	}
}
