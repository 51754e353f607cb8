// What the restaurant scene holds: five foods to drag onto the table's collider, the hint hand,
// the coins and the scene's value bar, and the character's eating state machine. Below it, the
// gift, gold and star pieces that several scenes share: the UI camera with the star icon, the
// star bar, the coin and the finished-star popup.
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static readonly GameRestaurantItemId[] RestaurantFoods = { GameRestaurantItemId.Hamburg, GameRestaurantItemId.Cake, GameRestaurantItemId.Salad, GameRestaurantItemId.Juice, GameRestaurantItemId.coffee };

    static partial void RestaurantContent(GameRestaurantSceneManager manager)
    {
        Transform t = manager.transform;
        UICamera();
        manager.targetAnimatorController = RestaurantAnimator();
        manager.NextButton.AddComponent<GameLoadLevelButtonView>();
        manager.BubbleObj.AddComponent<GameLoadLevelButtonView>();
        UI(manager.BubbleObj.transform, "BubbleImage", typeof(Image));
        manager.photoSprite = new Sprite();

        // The table: whatever is dropped over it is eaten.
        GameObject table = UI(t, "TableCollider");
        table.transform.position = new Vector3(0, 1, 0);
        table.AddComponent<BoxCollider>().size = new Vector3(3, 2, 1);
        GameObject shield = UI(t, "Shield", typeof(Image));
        GameRestaurantTipView tip = UI(t, "Tip").AddComponent<GameRestaurantTipView>();
        tip.TipTrans = UI(t, "TipBlink").transform;
        UI(tip.TipTrans, "Blink", typeof(Image));
        tip.handTrans = UI(t, "Hand", typeof(Image)).transform;
        tip.handTrans.gameObject.SetActive(false);
        tip.targetPos = table.transform.localPosition;
        tip.ItemTrans = new Transform[RestaurantFoods.Length];
        for (int i = 0; i < RestaurantFoods.Length; i++)
        {
            GameObject food = UI(t, RestaurantFoods[i].ToString(), typeof(Image));
            food.transform.localPosition = new Vector3(-4 + 2 * i, -3, 0);
            GameRestaurantDragItemView item = food.AddComponent<GameRestaurantDragItemView>();
            item.itemId = RestaurantFoods[i];
            item.mLockedObj = UI(food.transform, "Locked", typeof(Image));
            item.mGetFreeObj = UI(food.transform, "GetFree", typeof(Image));
            item.shiledObj = shield;
            tip.ItemTrans[i] = food.transform;
        }

        CoinSpawner(t, RestaurantFoods.Length);
        GameAddValueView bar = UI(t, "ValueBar").AddComponent<GameAddValueView>();
        bar.sceneId = GameSceneID.Restaurant;
        bar.BarImage = UI(bar.transform, "Fill", typeof(Image)).GetComponent<Image>();
        bar.scoreText = UI(bar.transform, "Score", typeof(Text)).GetComponent<Text>();
        bar.starAnima = UI(bar.transform, "AddStar", typeof(Animation)).GetComponent<Animation>();
        UI(bar.starAnima.transform, "Particle", typeof(ParticleSystem));
        bar.Effect = UI(bar.transform, "Fireworks");
        bar.Effect.SetActive(false);
        GiftPrefabs();
        // The full bar's gift request opens the finished star and marks the place for the map.
        UI(t, "ShowGift").AddComponent<GameShowGift>();
        // Here a coin is counted by the scene's value bar: it carries the restaurant's coin view,
        // worth 4 (five coins a food, five foods fill the bar), and its star coin view is off.
        GameObject coin = GoldCoinPrefab();
        GameObject gold = coin.transform.Find("Gold").gameObject;
        gold.GetComponent<GameGoldMoveView>().enabled = false;
        GameRestaurantGoldMoveView move = gold.AddComponent<GameRestaurantGoldMoveView>();
        move.value = 4;
        move.starPar = gold.GetComponent<GameGoldMoveView>().starPar;
        CommonPrefab("Prefabs/Gold", coin);
    }

    // Waiting is the entry state; each food's bool starts its clip, which ends back in waiting, as
    // do the glance and the win.
    static RuntimeAnimatorController RestaurantAnimator()
    {
        RuntimeAnimatorController c = new RuntimeAnimatorController();
        c.defaultState = "Idle";
        string[] states = { "EatHamburger", "EatCake", "EatSalad", "DrinkJuice", "DrinkCoffee", "look", "Win" };
        string[] bools = { "IsEatHamburger", "IsEatCake", "IsEatSalad", "IsDrinkJuice", "IsDrinkCoffee", "IsLook", "IsWin" };
        string[] clips = { "restaurant_hamburger", "restaurant_cake", "restaurant_salad", "restaurant_heguozhi", "restaurant_coffee", "restaurant_look", "restaurant_chibaohezu" };
        List<AnimationClip> all = new List<AnimationClip> { GymClip("restaurant_dengdaishiwu", 3f) };
        c.stateClips["Idle"] = "restaurant_dengdaishiwu";
        for (int i = 0; i < states.Length; i++)
        {
            all.Add(GymClip(clips[i], 2f));
            c.stateClips[states[i]] = clips[i];
            c.transitions.Add(new AnimatorTransition { from = "Idle", to = states[i], condition = bools[i] });
            c.transitions.Add(new AnimatorTransition { from = states[i], to = "Idle", hasExitTime = true });
        }
        c.animationClips = all.ToArray();
        return c;
    }

    // The UI camera of a scene, with the star icon that coins and stars fly to; one a scene.
    static Camera UICamera()
    {
        if (GameObject.Find("Camera_UI") != null) return GameObject.Find("Camera_UI").GetComponent<Camera>();
        GameObject go = UI(null, "Camera_UI");
        go.SetActive(true);
        Camera cam = go.AddComponent<Camera>();
        cam.orthographic = true;
        go.transform.position = new Vector3(0, 0, -10);
        GameObject icon = UI(go.transform, "statesIcon", typeof(Image));
        icon.transform.localPosition = new Vector3(3, 4, 10);
        return cam;
    }

    // The star bar the coins fill, on the UI camera; returns the icon the stars fly to.
    public static GoldScoreBarView GoldBar(Transform parent)
    {
        Camera ui = UICamera();
        GoldScoreBarView bar = UI(parent, "GoldScoreBar").AddComponent<GoldScoreBarView>();
        bar.transform.position = ui.transform.position + new Vector3(0, 4, 10);
        bar.Progress = UI(bar.transform, "Progress", typeof(Image));
        bar.TextScore = UI(bar.transform, "Score", typeof(Text)).GetComponent<Text>();
        bar.TargetGold = UI(bar.transform, "TargetGold", typeof(Image));
        UI(bar.TargetGold.transform, "Shine", typeof(ParticleSystem));
        bar.iconSprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() };
        return bar;
    }

    // What a scene whose items give stars holds: the star bar, the coins' spawner (as many slots
    // as the most coins one award gives) and the prefabs they load.
    public static GoldScoreBarView StarBar(Transform parent)
    {
        GoldScoreBarView bar = GoldBar(parent);
        CoinSpawner(parent, 8);
        GiftPrefabs();
        return bar;
    }

    static GameGenerateStarView CoinSpawner(Transform parent, int slots)
    {
        GameGenerateStarView coins = UI(parent, "Coins").AddComponent<GameGenerateStarView>();
        coins.starRange = new Vector2[slots];
        for (int i = 0; i < slots; i++) coins.starRange[i] = new Vector2(-3 + i, -2 + i);
        SetField(coins, "m_ParentTransform", coins.transform);
        return coins;
    }

    // The coin prefab, the finished-star popup: what any scene that gives stars loads by path.
    public static void GiftPrefabs()
    {
        CommonPrefab("Prefabs/Gold", GoldCoinPrefab());
        CommonPrefab("UIPrefabs/FinishedStarPrefab", FinishedStarPrefab());
    }

    static GameObject GoldCoinPrefab()
    {
        GameObject root = UI(null, "Gold");
        GameObject gold = UI(root.transform, "Gold", typeof(Image), typeof(Animation));
        GameGoldMoveView view = gold.AddComponent<GameGoldMoveView>();
        view.starPar = UI(gold.transform, "Star", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        SetField(view, "iconSprites", new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() });
        return root;
    }

    // The star falls and flies to the crew's star bar, then the scene's skill icon flies to its
    // profile meter (style, fitness, dance), which fills and levels up.
    static GameObject FinishedStarPrefab()
    {
        GameObject root = UI(null, "FinishedStarPrefab", typeof(Camera));
        GameFinishedStarView view = root.AddComponent<GameFinishedStarView>();
        Transform t = root.transform;
        view.flyStarUI = UI(t, "FlyStar");
        UI(view.flyStarUI.transform, "Particle System - Star", typeof(ParticleSystem));
        UI(view.flyStarUI.transform, "GiftLighting", typeof(Image));
        UI(view.flyStarUI.transform, "Image_Star", typeof(Image));
        view.progressBarUI = UI(t, "ProgressBar");
        ProgressBarControl control = view.progressBarUI.AddComponent<ProgressBarControl>();
        control.fillImage = UI(view.progressBarUI.transform, "Fill", typeof(Image)).GetComponent<Image>();
        control.starMarks = new GameObject[0];
        UI(view.progressBarUI.transform, "star", typeof(Image), typeof(ParticleSystem), typeof(Animation));
        view.profileUI = UI(t, "Profile");
        view.profileIcons = new GameObject[3];
        view.profileFillUIs = new GameObject[3];
        view.flyIconUIs = new GameObject[3];
        view.levelTexts = new Text[3];
        string[] skills = { "Style", "Fitness", "Dance" };
        for (int i = 0; i < 3; i++)
        {
            Transform p = view.profileUI.transform;
            view.profileIcons[i] = UI(p, skills[i] + "Icon", typeof(Animation));
            UI(view.profileIcons[i].transform, "Face", typeof(Image));
            GameObject circle = UI(p, skills[i] + "Progress_Circle_BG", typeof(Image));
            view.profileFillUIs[i] = UI(circle.transform, "Fill", typeof(Image));
            view.levelTexts[i] = UI(p, skills[i] + "Level", typeof(Text)).GetComponent<Text>();
            view.flyIconUIs[i] = UI(t, skills[i] + "FlyIcon", typeof(Image));
            UI(view.flyIconUIs[i].transform, "GiftLighting", typeof(Image));
        }
        view.profileParticles = new[] { UI(t, "FlyParticle", typeof(ParticleSystem)).GetComponent<ParticleSystem>(), UI(t, "EndParticle", typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
        view.shiledImage = UI(t, "Shield", typeof(Image));
        view.changeColor = Color.gray;
        return root;
    }
}
