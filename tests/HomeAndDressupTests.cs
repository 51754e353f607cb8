/*
 * Drives the Home face designer and Dress-up through the real boot, clicking categories and items
 * with synthetic pointer clicks. It then reads the doll's rendering state (blend-shape weights,
 * material colours, the asset id worn in each category) and compares it, together with GameData's
 * saved lists, with what was picked. The face test boots twice on one data folder, so its second
 * half proves that the picks and the new name were saved and reloaded. Locked items are checked to
 * open a store modal through the modality manager and leave the doll unchanged.
 */
using System.Linq;
using FaceDesign;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HomeAndDressupTests
{
    static T Item<T>(string name) where T : Component
    {
        // Matches the name on the view's own object or on its parent, so an item can be found
        // either way. First throws if nothing matches, which fails the test.
        return Object.FindObjectsOfType<T>().First(v => v.name == name || v.transform.parent.name == name);
    }

    // A new player taps the place in the main scene's activity menu.
    static GameCharacterController Enter(string folder, GameSceneID scene)
    {
        // A null folder means Boot makes a fresh one.
        GameFixture.NewPlayer(folder);
        GameFixture.EnterPlace(scene);
        return GamePlayerDressController.Instance.mCharacterController;
    }

    // Job 7: a tap on each category fills the grid with its items; the picked shapes, skin, eye
    // colour and eyebrow are worn, the new name is shown, and the next run has them all.
    [Fact]
    public void HomeFaceDesignShapesTheFaceAndIsKeptInTheRecord()
    {
        // The folder is kept so the later Boot reads back what this run saved.
        string folder = GameFixture.NewDataFolder();
        GameFixture.NewPlayer(folder);
        GameFixture.EnterPlace(GameSceneID.Home);
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        GameCharacterController doll = GamePlayerDressController.Instance.mCharacterController;
        SkinnedMeshRenderer head = doll.GetDressupStatusRef(AssetCategoryType.Basic_Head).targetSMRs[0];
        // Sorting by sibling index lines categories[i] up with picks[i]: face, eye, nose, mouth,
        // skin, eye colour, eyebrow.
        HomeUICategoryView[] categories = Object.FindObjectsOfType<HomeUICategoryView>().OrderBy(c => c.transform.GetSiblingIndex()).ToArray();
        Assert.Equal(7, categories.Length);
        string[] picks = { "face_3", "eye_2", "nose_4", "mouth_2", "skin_4", "eyecolor_003_1", "eyebrow_002_1" };
        for (int i = 0; i < picks.Length; i++)
        {
            GameFixture.Click(categories[i].gameObject, 0.2f);
            // The first five picks are HomeUIItemView items; eye colour and eyebrow are
            // GameMakeupWearItemView items.
            Component item = i < 5 ? Item<HomeUIItemView>(picks[i]) : Item<GameMakeupWearItemView>(picks[i]);
            GameFixture.Click(item.gameObject, 0.5f);
        }
        // Blend shapes 6 to 11 are read: face_3 puts only index 8 at 100, and the rest stay at 0.
        Assert.Equal(new float[] { 0, 0, 100, 0, 0, 0 }, Enumerable.Range(6, 6).Select(head.GetBlendShapeWeight));
        Assert.Equal(100, head.GetBlendShapeWeight(18 + 1));
        // skin_4 tints the head with GetColorByIndex(3), and skinother_3 below gives index 2, in
        // both cases one less than the pick's number.
        Assert.Equal(GameData.Instance.GetColorByIndex(3), head.materials[0].color);
        Assert.Contains("face_3", GameData.Instance.designFaceDataList);
        Assert.DoesNotContain("face_1", GameData.Instance.designFaceDataList);
        Assert.Equal("eyebrow_002_1", doll.GetDressupStatusRef(AssetCategoryType.Makeup_Eyebrow).targetAssetId);
        GameFixture.Click(Item<ChangeSkin>("skinother_3").gameObject, 0.5f);
        Assert.Equal(GameData.Instance.GetColorByIndex(2), GameObject.Find("Sphere").GetComponent<MeshRenderer>().material.color);

        // The name editor: the field shows the name; the player types a new one and takes it.
        Assert.True(Scenes.Tap("HomeEditNameButton"));
        EngineLoop.Run(0.5f);
        InputField field = Object.FindObjectOfType<TextEditView>().targetEditText.GetComponent<InputField>();
        Assert.Equal("Mia", field.text);
        // The text is set directly on the field and then committed with Ok. The editor closes and
        // the scene's name label updates.
        field.text = "Zoe";
        Assert.True(Scenes.Tap("HomeEditNameOk"));
        EngineLoop.Run(0.5f);
        Assert.Null(Object.FindObjectOfType<TextEditView>());
        Assert.Equal("Zoe", Object.FindObjectOfType<GameHomeSceneManager>().characterNameText.text);

        Assert.True(Scenes.Tap("NextButton"));
        EngineLoop.Run(7f);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);

        // The next run's doll has the same face and name.
        GameFixture.Boot(folder, 3f);
        doll = GamePlayerDressController.Instance.mCharacterController;
        Assert.Equal("Zoe", GameData.Instance.curCharacterName);
        // The saved indices are zero-based: face_3 → 2, eye_2 → 1, nose_4 → 3, mouth_2 → 1, skin_4
        // → 3.
        Assert.Equal(new[] { 2, 1, 3, 1, 3 }, new[] { DesignFaceStep.Face, DesignFaceStep.Eye, DesignFaceStep.Nose, DesignFaceStep.Mouth, DesignFaceStep.Skin }.Select(s => GameData.Instance.DesignFaceDataDic[s]));
        head = doll.GetDressupStatusRef(AssetCategoryType.Basic_Head).targetSMRs[0];
        // 6 plus the saved face index 2 gives blend shape 8, which is back at full weight.
        Assert.Equal(100, head.GetBlendShapeWeight(8));
        Assert.Equal(GameData.Instance.GetColorByIndex(3), head.materials[0].color);
        Assert.Equal("eyecolor_003_1", doll.GetDressupStatusRef(AssetCategoryType.Makeup_Eyecolor).targetAssetId);
        Assert.Equal("eyebrow_002_1", doll.GetDressupStatusRef(AssetCategoryType.Makeup_Eyebrow).targetAssetId);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 8: the tutorial sends the new player to Dress-up; an item is worn, removed and worn
    // again, a locked one stays off, and only each item's first wear gives coins; the colour
    // swatches come with a worn item, tint it, and go when the category is left.
    [Fact]
    public void DressUpWearsAndRemovesItemsWithCoinsOnFirstWear()
    {
        GameFixture.NewPlayer();
        GameFixture.EnterPlace(GameSceneID.Dress);
        Assert.Equal("Dressup", SceneManager.GetActiveScene().name);
        GameCharacterController doll = GamePlayerDressController.Instance.mCharacterController;
        // Dress-up shows eight categories.
        Assert.Equal(8, Object.FindObjectsOfType<GameDressupCategoryView>().Length);

        GameDressupItemView leotard = Item<GameDressupItemView>("leotards_003_1");
        GameFixture.Click(leotard.gameObject, 0.5f);
        TallenorAssetData worn = doll.GetDressupStatusRef(AssetCategoryType.Dressup_Leotards);
        Assert.Equal("leotards_003_1", worn.targetAssetId);
        // The worn mesh's first bone lies under the doll, so the item is skinned onto the doll's
        // own skeleton.
        Assert.True(worn.targetSMRs[0].bones[0].IsChildOf(doll.transform));
        Assert.True(leotard.mSelectObj.activeSelf);
        // A click on the worn item takes it off and a third click wears it again.
        GameFixture.Click(leotard.gameObject, 0.5f);
        Assert.Null(doll.GetDressupStatusRef(AssetCategoryType.Dressup_Leotards));
        GameFixture.Click(leotard.gameObject, 0.5f);
        Assert.NotNull(doll.GetDressupStatusRef(AssetCategoryType.Dressup_Leotards));

        GameFixture.Click(Item<GameDressupCategoryView>("Dressup_Top").gameObject, 0.5f);
        Assert.Equal(13, Object.FindObjectsOfType<GameDressupItemView>().Length);
        GameDressupItemView locked = Item<GameDressupItemView>("top_010_1");
        // The locked item shows its lock marker, and clicking it leaves the top slot empty.
        Assert.True(locked.mLockekObj.activeSelf);
        GameFixture.Click(locked.gameObject, 0.5f);
        Assert.Null(doll.GetDressupStatusRef(AssetCategoryType.Dressup_Top));
        Transform colors = GameObject.Find("ColorPanel").transform;
        // The colour panel stays at zero scale until a top is worn, then grows to full scale.
        Assert.Equal(Vector3.zero, colors.localScale);
        GameFixture.Click(Item<GameDressupItemView>("top_002_1").gameObject, 1.5f);
        Assert.Equal(6, Object.FindObjectsOfType<GameGoldMoveView>().Length);
        Assert.Equal(Vector3.one, colors.localScale);
        // White starts selected. Red, then Blue, tint the worn top's material, and the selection
        // moves with each click.
        Assert.True(Item<GameDressupChangeColorView>("White").isSelect);
        Material top = doll.GetDressupStatusRef(AssetCategoryType.Dressup_Top).targetSMRs[0].materials[0];
        GameFixture.Click(Item<GameDressupChangeColorView>("Red").gameObject, 0.5f);
        Assert.Equal(Color.red, top.color);
        GameFixture.Click(Item<GameDressupChangeColorView>("Blue").gameObject, 0.5f);
        Assert.Equal(Color.blue, top.color);
        Assert.False(Item<GameDressupChangeColorView>("Red").isSelect);
        Assert.Contains("top_002_1", GameData.Instance.GetCharacterDressRecord(GameData.Instance.curRole));
        GameFixture.Click(Item<GameDressupCategoryView>("Dressup_Skirts").gameObject, 0.5f);
        // Leaving the category shrinks the colour panel back to zero.
        Assert.Equal(Vector3.zero, colors.localScale);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void OutfitRulesSuitsDesignFallbackAndLocks()
    {
        GameCharacterController doll = Enter(null, GameSceneID.Dress);
        // The interface is cast to the concrete manager to read OpenModals.
        ModalityManager modals = (ModalityManager)GameFixture.Get<IModalityManager>();
        GameFixture.Get<GameRecordStateModel>().rankValue = 99;
        GameFixture.Click(Item<GameDressupCategoryView>("Dressup_Top").gameObject, 0.5f);
        // Below the rank it needs, an item opens the rank store.
        GameFixture.Click(Item<GameDressupItemView>("top_012_1").gameObject, 0.5f);
        // The modal is recognised by its prefab path. The top stays unworn, and every modal is
        // closed before the test continues.
        Assert.Contains(modals.OpenModals, m => ((AppModalHandle)m).path == "UIPrefabs/RankStorePrefab");
        Assert.Null(doll.GetDressupStatusRef(AssetCategoryType.Dressup_Top));
        modals.CloseAllModals();

        // A top and skirt of one number make that suit.
        GameFixture.Click(Item<GameDressupItemView>("top_002_1").gameObject, 0.5f);
        GameFixture.Click(Item<GameDressupCategoryView>("Dressup_Skirts").gameObject, 0.5f);
        GameFixture.Click(Item<GameDressupItemView>("skirts_002_1").gameObject, 0.5f);
        Assert.Equal("suits_002_1", doll.GetDressupStatusRef(AssetCategoryType.Dressup_Suits).targetAssetId);
        // Taking off a skirt puts the design outfit's skirt back.
        GameFixture.Click(Item<GameDressupItemView>("skirts_002_1").gameObject, 0.5f);
        // Removing the suit's skirt brings back skirts_001_1 and clears the suit slot.
        Assert.Equal("skirts_001_1", doll.GetDressupStatusRef(AssetCategoryType.Dressup_Skirts).targetAssetId);
        Assert.Null(doll.GetDressupStatusRef(AssetCategoryType.Dressup_Suits));
        // What is worn is the saved outfit.
        Assert.Contains("skirts_001_1", GameData.Instance.GetCharacterDressRecord(GameData.Instance.curRole));
        Assert.Contains("top_002_1", GameData.Instance.GetCharacterDressRecord(GameData.Instance.curRole));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LockedFaceItemsOpenTheStoreAndChangeNothing()
    {
        GameFixture.NewPlayer();
        GameFixture.EnterPlace(GameSceneID.Home);
        GameCharacterController doll = GamePlayerDressController.Instance.mCharacterController;
        SkinnedMeshRenderer head = doll.GetDressupStatusRef(AssetCategoryType.Basic_Head).targetSMRs[0];
        HomeUIItemView locked = Item<HomeUIItemView>("face_5");
        Assert.True(locked.isLocked);
        // The locked face shows both its lock flag and its lock effect.
        Assert.True(locked.lockEffectObj.activeSelf);
        GameFixture.Click(locked.gameObject, 0.5f);
        // This store's path has no folder prefix, unlike the rank store's.
        Assert.Contains(((ModalityManager)GameFixture.Get<IModalityManager>()).OpenModals, m => ((AppModalHandle)m).path == "MiniStorePrefab");
        // Blend shape 10 (6 + 4) stays at 0, and the saved face index stays 0.
        Assert.Equal(0, head.GetBlendShapeWeight(10));
        Assert.Equal(0, GameData.Instance.DesignFaceDataDic[DesignFaceStep.Face]);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
