using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TabTale;

/// <summary>
/// Runs the make-up on the main character's face. A category button frames the category on the
/// face and lists its items, the lipstick's first: eyelashes are worn, the other categories are
/// painted on with the drag tool. A category made up for the first time gives stars.
/// </summary>
public class GameMakeupSceneManager : GameSceneManagerBase
{
    [Inject]
    public InitUICategoryItemButtonSignal initCategoryItemsSignal { get; set; }

    public ScrollRect itemList;

    private List<AssetCategoryType> madeUpCategories = new List<AssetCategoryType>();

    protected override void OnRegister()
    {
        base.OnRegister();
        gameData.SetSceneValue(GameSceneID.MakeUp, 0);
        TallenorSignals.MakeupCategoryOverSignal.AddListener(ProcessCategoryOver);
        TallenorSignals.GameGenerGiftSignal.AddListener(NextButton);
    }

    protected override void OnUnRegister()
    {
        TallenorSignals.MakeupCategoryOverSignal.RemoveListener(ProcessCategoryOver);
        TallenorSignals.GameGenerGiftSignal.RemoveListener(NextButton);
        base.OnUnRegister();
    }

    protected override void Start()
    {
        base.Start();
        dressController.mCurCharacterController = dressController.CreateMainCharacter(true);
        dressController.mCurCharacterTrans = dressController.mCharacterTrans;
        dressController.mCharacterRootTrans.localPosition = Vector3.zero;
        // The worn items give stars the first time in this visit.
        dressController.changedDress = new List<string>();
        ListItems(AssetCategoryType.Makeup_Lipstick);
    }

    protected override void OnButtonClickByName(string pName)
    {
        AssetCategoryType category;
        if (pName.StartsWith("Makeup_") && Enum.TryParse(pName, out category))
        {
            ListItems(category);
            return;
        }
        base.OnButtonClickByName(pName);
    }

    /// <summary>
    /// The old items go at once, so each new item's place in the list is its index.
    /// </summary>
    private void ListItems(AssetCategoryType pCategory)
    {
        while (itemList.content.childCount > 0)
        {
            DestroyImmediate(itemList.content.GetChild(0).gameObject);
        }
        GameObject prefab = Resources.Load<GameObject>(pCategory == AssetCategoryType.Makeup_Eyelash ? "UIPrefabs/MakeupWearItem" : "UIPrefabs/MakeupPaintItem");
        foreach (TallenorAssetsHolder holder in tallenorAssetsManager.GetTargetCategoryHolder(pCategory).assetsHolderList)
        {
            Instantiate(prefab, itemList.content);
            TallenorAssetData data = new TallenorAssetData();
            data.InitAssetData(holder);
            initCategoryItemsSignal.Dispatch(data);
        }
        LeanTween.moveLocal(Camera.main.gameObject, gameData.GetCategoryTypeCamPos(pCategory), 0.3f).setEase(LeanTweenType.easeOutQuad);
        Camera.main.fieldOfView = gameData.GetCategoryTypeCamView(pCategory);
    }

    /// <summary>
    /// Six painted categories of 18 fill the star bar.
    /// </summary>
    private void ProcessCategoryOver(AssetCategoryType pCategory, string pAssetId)
    {
        if (madeUpCategories.Contains(pCategory))
        {
            return;
        }
        madeUpCategories.Add(pCategory);
        TallenorSignals.GenerateStarSingal.Dispatch(5, 18);
    }
}
