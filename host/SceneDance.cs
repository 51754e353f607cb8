// The Dance scene: the routine designer's UI (move bar, routine slots, preview and done buttons,
// the save popup) over the stage slots the dancers stand in. DanceKit holds the small builders
// that the Dance and Show scenes share.
using System;
using System.Linq;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Scenes
{
    // Moves 0-5 are free, 6-9 open with a watched ad, 10-11 by rank league, 12-13 in the store.
    // Routine slots 0-5 are free, 6-7 come with the DanceTime product.
    public const int DanceFreeMoves = 6, DanceFreeSlots = 6;

    static partial void DanceContent(GameDanceSceneManager m)
    {
        m.targetAnimController = DanceKit.DanceController();
        Transform ui = DanceKit.MakeCanvas("DanceUI", m.transform);
        GameObject dragLayer = UI(ui, "DragLayer");

        m.animPlayProcessUI = DanceKit.ProgressBars(ui, GameData.DanceSlotCount, true);
        m.uiParentTrans = UI(ui, "PopupParent").transform;
        UI(ui, "statesIcon", typeof(Image));

        DesignDanceManagerView view = DanceKit.Replace(m, "designDanceView", UI(ui, "DesignDance").AddComponent<DesignDanceManagerView>());
        view.effectParent = UI(ui, "Effects");
        view.tipShield = UI(ui, "TipShield");
        view.particleEffect = Node(null, "ButtonParticle");
        view.designDancePreviewButtonGo = Button(ui, "PlayDancePreivew", 2).gameObject;
        view.designDanceCompleteButtonGo = Button(ui, "DanceComplete", 2).gameObject;
        Button(ui, "ShowBackToMap").gameObject.AddComponent<HomeButtonFlurry>();

        // The routine: eight slots, each with its delete button.
        view.danceListParent = UI(view.transform, "DanceList");
        for (int i = 0; i < GameData.DanceSlotCount; i++)
        {
            Transform slot = UI(view.danceListParent.transform, "Slot_" + i, typeof(Image)).transform;
            slot.localPosition = new Vector3(-420 + 120 * i, 0, 0);
            slot.GetComponent<Image>().color = Color.clear;
            DesignDanceListItemView item = slot.gameObject.AddComponent<DesignDanceListItemView>();
            Scenes.SetField(item, "targetIndex", i);
            item.neverLocked = i < DanceFreeSlots;
            item.targetDragParent = dragLayer;
            item.lockEffectObj = UI(slot, "Lock");
            item.tipEffectObj = UI(slot, "Tip");
            item.selectEffectObj = UI(slot, "Select");
            item.deleteButton = UI(slot, "Delete");
            item.deleteButton.AddComponent<DesignDanceListItemRemoveView>().targetIndex = i;
        }

        // The move bar: a scrolled grid of fourteen moves.
        view.skillListParent = UI(view.transform, "SkillList");
        ScrollRect scroll = UI(view.skillListParent.transform, "Scroll").AddComponent<ScrollRect>();
        Transform grid = UI(scroll.transform, "Grid", typeof(GridLayoutGroup), typeof(Image)).transform;
        scroll.content = (RectTransform)grid;
        m.skillListScrollRect = scroll;
        for (int i = 0; i < 14; i++)
        {
            DanceKit.SkillItem(grid, i, dragLayer);
        }

        DanceKit.Replace(m, "m_DanceSave", DanceKit.SaveView(ui));
        // No story dialogs sit in this scene; the tutorial's lines come from the story dialog manager.
        SetField(m, "m_DialogDatas", Array.CreateInstance(Field(m, "m_DialogDatas").FieldType.GetElementType(), 0));

        // The saved routine earns the scene's star in the finished-star popup.
        GiftPrefabs();
        LeaveConfirmPopup();
        // The music pause button and its popup: close resumes, home asks to leave.
        DanceKit.Replace(m, "m_MusicPauseButton", Button(ui, "DanceMusicPause").gameObject);
        GameObject pause = UIPrefab("UIPrefabs/DanceMusicPauseUIPrefab", typeof(TallenorUIPopupView));
        Button(pause.transform, "DanceMusicClose");
        Button(pause.transform, "DanceMusicHome").gameObject.AddComponent<HomeButtonFlurry>();
    }

    // Asked before leaving the Dance or the Show: OK leaves, the other button stays and closes it.
    public static void LeaveConfirmPopup()
    {
        GameObject popup = ButtonsPopup("UIPrefabs/ShowLeaveConfirmPopup", "ShowConfirmOk");
        PopupButton(popup, "ShowConfirmClose", popup.AddComponent<TallenorUIPopupView>().DisappearPopupView);
    }
}

public static class DanceKit
{
    static Sprite blank;

    // A small white sprite: a move's icon, which the routine slot copies.
    public static Sprite Icon()
    {
        if (blank == null)
        {
            blank = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * 0.5f);
        }
        return blank;
    }

    // The dancers' state machine: Idle first, each move's clip as long as the move's time.
    public static RuntimeAnimatorController DanceController()
    {
        RuntimeAnimatorController c = new RuntimeAnimatorController { defaultState = "Idle" };
        var clips = new System.Collections.Generic.List<AnimationClip>();
        foreach (var move in GameData.Instance.danceAnimTime_TypeA.Concat(GameData.Instance.danceAnimTime_TypeB))
        {
            clips.Add(new AnimationClip { name = "dance_" + (move.Key + 1).ToString("000"), length = move.Value });
        }
        c.animationClips = clips.ToArray();
        EngineLoop.RegisterAsset("UIPrefabs/ShowAnimController_girl", c);
        EngineLoop.RegisterAsset("UIPrefabs/ShowAnimController_boy", c);
        return c;
    }

    // A 1366x768 canvas seen by its own orthographic UI camera.
    public static Transform MakeCanvas(string name, Transform parent)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        return AsCanvas(go);
    }

    public static Transform AsCanvas(GameObject go)
    {
        go.AddComponent<Canvas>();
        go.AddComponent<CanvasScaler>();
        Camera camera = go.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 384;
        ((RectTransform)go.transform).sizeDelta = new Vector2(1366, 768);
        go.transform.position = new Vector3(0, 0, -10);
        return go.transform;
    }

    // One bar a routine slot; the design scene's bars carry an animated marker.
    public static GameObject ProgressBars(Transform parent, int count, bool marker)
    {
        Transform bars = Scenes.UI(parent, "Progress").transform;
        for (int i = 0; i < count; i++)
        {
            Transform bar = Scenes.UI(bars, "Bar_" + i, typeof(Image)).transform;
            if (marker)
            {
                Scenes.UI(bar, "Marker", typeof(Image), typeof(Animation));
            }
        }
        return bars.gameObject;
    }

    // Puts a built object or view in place of the blank one the scene filler made.
    public static T Replace<T>(object owner, string field, T value) where T : Object
    {
        object old = Scenes.GetField(owner, field);
        GameObject blank = old is Component c && c != null ? c.gameObject : old as GameObject;
        if (blank != null)
        {
            Object.DestroyImmediate(blank);
        }
        Scenes.SetField(owner, field, value);
        return value;
    }

    // A move of the bar: its holder with the tip hand, the button, its icon and lock marks.
    public static DesignDanceSkillItemView SkillItem(Transform grid, int move, GameObject dragLayer)
    {
        Transform holder = Scenes.UI(grid, "Skill_" + move).transform;
        holder.localPosition = new Vector3(-600 + 100 * move, 0, 0);
        Scenes.UI(holder, "Tip_Hand");
        Transform t = Scenes.UI(holder, "Button", typeof(Image)).transform;
        t.GetComponent<Image>().sprite = Icon();
        DesignDanceSkillItemView item = t.gameObject.AddComponent<DesignDanceSkillItemView>();
        item.targetAnimIndex = move;
        item.neverLocked = move < Scenes.DanceFreeMoves;
        item.useRvLock = move >= 6 && move < 10;
        item.useRankLock = move == 10 || move == 11;
        item.rankLockLevel = move == 10 ? 3 : 2;
        item.targetDragParent = dragLayer;
        item.targetMoveObj = Scenes.UI(t, "Icon", typeof(Image));
        item.selectEffectObj = Scenes.UI(t, "Select", typeof(Image));
        item.mLockekObj = Scenes.UI(t, "Lock");
        item.getFreeObj = Scenes.UI(t, "Free", typeof(Image));
        item.rankLockUI = Scenes.UI(t, "League", typeof(Image));
        return item;
    }

    // The save popup: the moves fly into it, "saving..." turns to "saved", then the saved popup.
    public static DesignDanceSaveView SaveView(Transform parent)
    {
        Transform t = Scenes.UI(parent, "DanceSave").transform;
        DesignDanceSaveView save = t.gameObject.AddComponent<DesignDanceSaveView>();
        Transform saving = Scenes.UI(t, "SavingPopup").transform;
        saving.gameObject.SetActive(false);
        Scenes.SetField(save, "m_SavingPopup", saving.gameObject.AddComponent<TallenorUIPopupView>());
        Scenes.SetField(save, "m_SavingImage", Scenes.UI(saving, "Saving", typeof(Image)).transform);
        Scenes.SetField(save, "m_SavedImage", Scenes.UI(saving, "Saved", typeof(Image)).transform);
        Scenes.SetField(save, "m_StepItemTargetTrans", Scenes.UI(saving, "Moves").transform);
        Scenes.SetField(save, "m_FlashGo", Scenes.UI(saving, "Flash", typeof(Image)));
        Scenes.SetField(save, "savingTxt", Scenes.UI(saving, "SavingText", typeof(Text)).GetComponent<Text>());
        Transform saved = Scenes.UI(t, "SavedPopup").transform;
        saved.gameObject.SetActive(false);
        Scenes.SetField(save, "m_SavedPopup", saved.gameObject.AddComponent<TallenorUIPopupView>());
        return save;
    }
}
