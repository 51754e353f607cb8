// The Dance scene: the routine designer's UI (move bar, routine slots, preview and done buttons,
// the save popup) over the stage slots the dancers stand in. DanceKit holds the small builders
// that the Dance and Show scenes share.
using System;
using System.Linq;
using System.Reflection;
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
        GameObject dragLayer = DanceKit.UI("DragLayer", ui).gameObject;

        m.animPlayProcessUI = DanceKit.ProgressBars(ui, GameData.DanceSlotCount, true);
        m.uiParentTrans = DanceKit.UI("PopupParent", ui);
        DanceKit.UI("statesIcon", ui, typeof(Image));

        DesignDanceManagerView view = DanceKit.Replace(m, "designDanceView", DanceKit.UI("DesignDance", ui).gameObject.AddComponent<DesignDanceManagerView>());
        view.effectParent = DanceKit.UI("Effects", ui).gameObject;
        view.tipShield = DanceKit.UI("TipShield", ui).gameObject;
        view.particleEffect = DanceKit.Prefab("ButtonParticle");
        view.designDancePreviewButtonGo = DanceKit.Button("PlayDancePreivew", ui, 2).gameObject;
        view.designDanceCompleteButtonGo = DanceKit.Button("DanceComplete", ui, 2).gameObject;

        // The routine: eight slots, each with its delete button.
        view.danceListParent = DanceKit.UI("DanceList", view.transform).gameObject;
        for (int i = 0; i < GameData.DanceSlotCount; i++)
        {
            Transform slot = DanceKit.UI("Slot_" + i, view.danceListParent.transform, typeof(Image));
            slot.localPosition = new Vector3(-420 + 120 * i, 0, 0);
            slot.GetComponent<Image>().color = Color.clear;
            DesignDanceListItemView item = slot.gameObject.AddComponent<DesignDanceListItemView>();
            DanceKit.Set(item, "targetIndex", i);
            item.neverLocked = i < DanceFreeSlots;
            item.targetDragParent = dragLayer;
            item.lockEffectObj = DanceKit.UI("Lock", slot).gameObject;
            item.tipEffectObj = DanceKit.UI("Tip", slot).gameObject;
            item.selectEffectObj = DanceKit.UI("Select", slot).gameObject;
            item.deleteButton = DanceKit.UI("Delete", slot).gameObject;
            item.deleteButton.AddComponent<DesignDanceListItemRemoveView>().targetIndex = i;
        }

        // The move bar: a scrolled grid of fourteen moves.
        view.skillListParent = DanceKit.UI("SkillList", view.transform).gameObject;
        ScrollRect scroll = DanceKit.UI("Scroll", view.skillListParent.transform).gameObject.AddComponent<ScrollRect>();
        Transform grid = DanceKit.UI("Grid", scroll.transform, typeof(GridLayoutGroup), typeof(Image));
        scroll.content = (RectTransform)grid;
        m.skillListScrollRect = scroll;
        for (int i = 0; i < 14; i++)
        {
            DanceKit.SkillItem(grid, i, dragLayer);
        }

        DanceKit.Replace(m, "m_DanceSave", DanceKit.SaveView(ui));
        // No story dialogs sit in this scene; the tutorial's lines come from the story dialog manager.
        FieldInfo dialogs = typeof(GameDanceSceneManager).GetField("m_DialogDatas", BindingFlags.Instance | BindingFlags.NonPublic);
        dialogs.SetValue(m, Array.CreateInstance(dialogs.FieldType.GetElementType(), 0));

        // The saved routine earns the scene's star in the finished-star popup.
        GiftPrefabs();
        ButtonsPopup("UIPrefabs/ShowLeaveConfirmPopup", "ShowConfirmOk", "ShowConfirmClose");
        DanceKit.Popup("UIPrefabs/DanceMusicPauseUIPrefab", typeof(TallenorUIPopupView));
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

    public static Transform UI(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go.transform;
    }

    // A button that sends its name when clicked, with an image and the given number of children.
    public static TallenorUIButtonView Button(string name, Transform parent, int children)
    {
        Transform t = UI(name, parent, typeof(Image));
        for (int i = 0; i < children; i++)
        {
            UI(name + "_" + i, t, typeof(Image));
        }
        TallenorUIButtonView button = t.gameObject.AddComponent<TallenorUIButtonView>();
        button.selfButtonName = name;
        return button;
    }

    // One bar a routine slot; the design scene's bars carry an animated marker.
    public static GameObject ProgressBars(Transform parent, int count, bool marker)
    {
        Transform bars = UI("Progress", parent);
        for (int i = 0; i < count; i++)
        {
            Transform bar = UI("Bar_" + i, bars, typeof(Image));
            if (marker)
            {
                UI("Marker", bar, typeof(Image), typeof(Animation));
            }
        }
        return bars.gameObject;
    }

    // An object tree kept under a Resources path (an asset: its scripts run only in copies).
    public static GameObject Popup(string path, params Type[] components)
    {
        GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(RectTransform));
        EngineLoop.RegisterAsset(path, go);
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    public static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    public static void Set(object owner, string field, object value)
    {
        owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
    }

    public static object Get(object owner, string field)
    {
        return owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
    }

    // Puts a built object or view in place of the blank one the scene filler made.
    public static T Replace<T>(object owner, string field, T value) where T : Object
    {
        object old = Get(owner, field);
        GameObject blank = old is Component c && c != null ? c.gameObject : old as GameObject;
        if (blank != null)
        {
            Object.DestroyImmediate(blank);
        }
        DanceKit.Set(owner, field, value);
        return value;
    }

    // A move of the bar: its holder with the tip hand, the button, its icon and lock marks.
    public static DesignDanceSkillItemView SkillItem(Transform grid, int move, GameObject dragLayer)
    {
        Transform holder = UI("Skill_" + move, grid);
        holder.localPosition = new Vector3(-600 + 100 * move, 0, 0);
        UI("Tip_Hand", holder);
        Transform t = UI("Button", holder, typeof(Image));
        t.GetComponent<Image>().sprite = Icon();
        DesignDanceSkillItemView item = t.gameObject.AddComponent<DesignDanceSkillItemView>();
        item.targetAnimIndex = move;
        item.neverLocked = move < Scenes.DanceFreeMoves;
        item.useRvLock = move >= 6 && move < 10;
        item.useRankLock = move == 10 || move == 11;
        item.rankLockLevel = move == 10 ? 3 : 2;
        item.targetDragParent = dragLayer;
        item.targetMoveObj = UI("Icon", t, typeof(Image)).gameObject;
        item.selectEffectObj = UI("Select", t, typeof(Image)).gameObject;
        item.mLockekObj = UI("Lock", t).gameObject;
        item.getFreeObj = UI("Free", t, typeof(Image)).gameObject;
        item.rankLockUI = UI("League", t, typeof(Image)).gameObject;
        return item;
    }

    // The save popup: the moves fly into it, "saving..." turns to "saved", then the saved popup.
    public static DesignDanceSaveView SaveView(Transform parent)
    {
        Transform t = UI("DanceSave", parent);
        DesignDanceSaveView save = t.gameObject.AddComponent<DesignDanceSaveView>();
        Transform saving = UI("SavingPopup", t);
        saving.gameObject.SetActive(false);
        Set(save, "m_SavingPopup", saving.gameObject.AddComponent<TallenorUIPopupView>());
        Set(save, "m_SavingImage", UI("Saving", saving, typeof(Image)));
        Set(save, "m_SavedImage", UI("Saved", saving, typeof(Image)));
        Set(save, "m_StepItemTargetTrans", UI("Moves", saving));
        Set(save, "m_FlashGo", UI("Flash", saving, typeof(Image)).gameObject);
        Set(save, "savingTxt", UI("SavingText", saving, typeof(Text)).GetComponent<Text>());
        Transform saved = UI("SavedPopup", t);
        saved.gameObject.SetActive(false);
        Set(save, "m_SavedPopup", saved.gameObject.AddComponent<TallenorUIPopupView>());
        return save;
    }
}
