/*
 * Drives the game through its cover page and scene changes with a fixture and a stepped engine
 * loop, asserting on scene objects, animator states and game data. Characters picks character
 * controllers by name prefix, sorted by name so that index 0 is a stable lead, and Routine reads
 * which numbered dance state a character's animator layer 0 is in. Each test boots, advances time
 * with EngineLoop, taps or clicks named objects, and ends by checking that EngineLoop caught no
 * exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CoverAndSceneTests
{
    static List<GameCharacterController> Characters(string prefix)
    {
        return Object.FindObjectsOfType<GameCharacterController>().Where(c => c.name.StartsWith(prefix)).OrderBy(c => c.name).ToList();
    }

    static string Routine(GameCharacterController c)
    {
        AnimatorStateInfo state = c.characterAnimator.GetCurrentAnimatorStateInfo(0);
        // Tries dance_001 through dance_014 against the current state, for example i = 3 gives
        // dance_003; the result is null when the state is none of the fourteen.
        return Enumerable.Range(1, 14).Select(i => "dance_" + i.ToString("000")).FirstOrDefault(n => state.IsName(n));
    }

    [Fact]
    public void CoverPageDancesTheSquadThenRunsTheIntroChatIntoTheMainScene()
    {
        GameFixture.Boot(null, 4f);
        List<GameCharacterController> squad = Characters("TempRole_");
        Assert.Equal(6, squad.Count);
        string leadTop = squad[0].GetDressupStatusRef(AssetCategoryType.Dressup_Top).targetAssetId;
        // All six members must wear the lead's top.
        Assert.All(squad, c => Assert.Equal(leadTop, c.GetDressupStatusRef(AssetCategoryType.Dressup_Top).targetAssetId));

        // The routines loop: the squad dances one move together, then another. Start comes in the
        // middle of a move of the other dance type than the intro's first.
        HashSet<string> routines = new HashSet<string>();
        // Steps are run one at a time so that every frame is checked: each follower must be in the
        // lead's move, null included, and at least two different moves must show up over the 510
        // frames.
        for (int i = 0; i < 510; i++)
        {
            EngineLoop.Step();
            string move = Routine(squad[0]);
            if (move != null) routines.Add(move);
            Assert.All(squad.Skip(1), c => Assert.Equal(move, Routine(c)));
        }
        Assert.True(routines.Count >= 2);

        Assert.True(Scenes.Tap("CoverPageStart"));
        EngineLoop.Run(8f);
        Assert.Equal(2, Characters("NPC_Crew").Count);
        Assert.NotNull(GameObject.Find("NPC_Friend"));
        Assert.NotEmpty(Object.FindObjectsOfType<TallenorStoryDialogItemControl>());

        // The longer run lets the intro chat end and load the main scene, which stores
        // intronStepKey in the record and leaves no NPC_ characters.
        EngineLoop.Run(55f);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.True(GameFixture.Get<GameRecordStateModel>().HasKey("intronStepKey"));
        Assert.Empty(Characters("NPC_"));
        Assert.NotNull(GamePlayerDressController.Instance.mCharacterController);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void SceneChangeRunsTheTransitionThenLoadsTheSceneByName()
    {
        GameFixture.Boot(null, 3f);
        GameData data = GameData.Instance;
        GameMainController main = GameFixture.Get<GameMainController>();
        GameLoadLevelSignal load = GameFixture.Get<GameLoadLevelSignal>();

        // Dispatching the signal sets CurSceneID and lastSceneId at once, while
        // SceneTranstionFinished stays false until the new scene is loaded.
        load.Dispatch(GameSceneID.Dress);
        Assert.Equal(GameSceneID.Dress, data.CurSceneID);
        Assert.Equal(GameSceneID.CoverPage, data.lastSceneId);
        Assert.False(main.SceneTranstionFinished);
        EngineLoop.Step();
        // One step is enough for the transition prefab's animator to be in its In state.
        Assert.True(GameObject.Find("UISceneTransition(Clone)").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("In"));
        // A request during a transition is dropped.
        load.Dispatch(GameSceneID.Home);
        Assert.Equal(GameSceneID.Dress, data.CurSceneID);

        EngineLoop.Run(7f);
        Assert.Equal("Dressup", SceneManager.GetActiveScene().name);
        Assert.True(main.SceneTranstionFinished);
        Assert.Null(GameObject.Find("UISceneTransition(Clone)"));

        // The Home button leads back to the main scene.
        GameFixture.Get<GameRecordStateModel>().curGuideIndex = data.GuideNum;
        Assert.True(Scenes.Tap("HomeButton"));
        EngineLoop.Run(7f);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal(GameSceneID.Dress, data.lastSceneId);

        // The main scene's store button sends the Store target: the store opens over the scene.
        GameFixture.Click(GameObject.Find("StoreButton"), 1f);
        // OpenModals holds handles that are cast to AppModalHandle to read the prefab path each
        // one was opened from.
        Assert.Contains(((ModalityManager)GameFixture.Get<IModalityManager>()).OpenModals, m => ((AppModalHandle)m).path == "NormalStorePrefab");
        Assert.Equal(GameSceneID.MainScene, data.CurSceneID);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TitleStoreSkipAndSecondRunStart()
    {
        // A fresh folder is made so that the later boot on the same folder finds the intro
        // recorded as seen by the skip.
        string folder = GameFixture.NewDataFolder();
        GameFixture.Boot(folder, 3f);
        var modals = (ModalityManager)GameFixture.Get<IModalityManager>();
        Assert.True(Scenes.Tap("CoverPageStore"));
        Assert.Contains(modals.OpenModals, m => ((AppModalHandle)m).path == "NormalStorePrefab");
        // The store closes by its close button.
        EngineLoop.Run(0.5f);
        Assert.True(Scenes.Tap("StoreCloseButton"));
        EngineLoop.Run(0.5f);
        Assert.Empty(modals.OpenModals);
        // Skip during the intro records it as seen and leaves.
        Scenes.Tap("CoverPageStart");
        EngineLoop.Run(2f);
        Assert.True(Scenes.Tap("SkipIntro"));
        EngineLoop.Run(7f);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);

        // Once seen, Start goes straight to the main scene.
        GameFixture.Boot(folder, 3f);
        Assert.True(Scenes.Tap("CoverPageStart"));
        EngineLoop.Run(7f);
        Assert.Empty(Characters("NPC_"));
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
