// The town map scene: a map wider than the screen that scrolls, its location buttons, a star per
// location that flies to the star bar, the bar, the player's phone and the screenshot image.
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // mapStar order as the map reads it, then the other places.
    static readonly GameSceneID[] mapPlaces =
    {
        GameSceneID.Gym, GameSceneID.Spa, GameSceneID.MakeUp, GameSceneID.HairSalon, GameSceneID.Restaurant,
        GameSceneID.Dress, GameSceneID.Clinic, GameSceneID.Photo, GameSceneID.Show, GameSceneID.Home
    };

    /// <summary>
    /// Builds the map scene under the manager's own transform and fills the manager's fields in
    /// order: the UI camera and its canvas, the scroll anchors and map, the star bar, the places
    /// with their stars, then the back button, phone, video pieces and star shine.
    /// </summary>
    static partial void MapContent(GameImageMapSceneManager manager)
    {
        Transform root = manager.transform;
        GameObject uiCamera = Node(root, "Camera_UI", typeof(Camera));
        manager.uiCamera = uiCamera.GetComponent<Camera>();
        Node(uiCamera.transform, "Canvas - UI", typeof(RectTransform)).GetComponent<RectTransform>().sizeDelta = new Vector2(1136, 640);

        // The map image is 2048 wide on a 1136 screen: it scrolls 456 each side of the middle.
        manager.moveParent = Node(root, "MapMiddle");
        manager.topLeft = Node(root, "ScreenTopLeft");
        // The screen's corner sits at half of 1136 by 640; the map's corner below uses half of
        // 2048 at the same height, so the two differ only along x.
        manager.topLeft.transform.position = new Vector3(-568, 320, 0);
        manager.imageTopLeft = Node(root, "MapTopLeft");
        manager.imageTopLeft.transform.position = new Vector3(-1024, 320, 0);
        GameObject zoom = Node(root, "MapZoom", typeof(RectTransform));
        manager.createPos = zoom.transform;
        GameObject map = Node(zoom.transform, "MapImage", typeof(RectTransform), typeof(Image));
        // The map middle and the finger-gesture target are one transform, the map image, so what
        // the gestures move is the map itself.
        manager.UIMapMiddleTrans = map.transform;
        manager.mFingerGestureTrans = map.transform;
        manager.buttonParent = Node(map.transform, "Places").transform;

        GameObject bar = Node(root, "StarBar", typeof(Image), typeof(Animation));
        manager.starProcessImage = bar.GetComponent<Image>();
        manager.starAnima = bar.GetComponent<Animation>();
        manager.starText = Node(bar.transform, "StarText", typeof(Text)).GetComponent<Text>();
        manager.targetPos = Node(bar.transform, "StarIcon", typeof(Image)).transform;
        manager.starEnoughPar = Node(root, "StarEnough");
        manager.starEnoughPar.SetActive(false);

        // Seven slots: only the first seven places, Gym through Clinic, get a star; Photo, Show
        // and Home get none.
        manager.mapStar = new GameObject[7];
        for (int i = 0; i < mapPlaces.Length; i++)
        {
            GameObject place = Node(manager.buttonParent, mapPlaces[i].ToString(), typeof(Image));
            // The places run from x = -900 for i = 0 to x = 900 for i = 9, 200 apart across the
            // wide map.
            place.transform.localPosition = new Vector3(-900 + 200 * i, 0, 0);
            // The place is inactive while its button view is added and its target set, so Unity's
            // Awake and OnEnable for that view run only on reactivation, with targetSceneId
            // already filled in.
            place.SetActive(false);
            place.AddComponent<GameLoadLevelMapButtonView>().targetSceneId = mapPlaces[i];
            place.SetActive(true);
            if (i < manager.mapStar.Length)
            {
                // A finished place's star flies from the place to the star bar.
                GameObject star = Node(place.transform, "Star", typeof(Image));
                star.SetActive(false);
                star.transform.localScale = Vector3.one * 2f;
                GameMapStarMove move = star.AddComponent<GameMapStarMove>();
                // Every star aims at the bar's StarIcon, the same transform as the manager's
                // targetPos.
                move.targetPos = manager.targetPos;
                move.sceneId = mapPlaces[i];
                manager.mapStar[i] = star;
            }
        }

        GameObject back = Node(root, "MapBack", typeof(Image), typeof(HomeButtonFlurry));
        back.AddComponent<TallenorNameButtonView>().buttonName = "MapBackButtonEvent";

        manager.phone = Node(root, "Phone", typeof(Image));
        manager.playerIcon = Node(manager.phone.transform, "PlayerIcon", typeof(Image)).GetComponent<Image>();
        manager.videoPos = Node(root, "VideoPos", typeof(RectTransform)).transform;
        // The video's target is the phone object itself, the parent of the player icon.
        manager.videoTarget = manager.phone.transform;
        manager.videoImage = Node(root, "VideoImage", typeof(RawImage));

        // The star shine is made inactive and handed to EngineLoop under the same name as the
        // object, not placed under the scene root.
        GameObject shine = new GameObject("Particle System - Star Shine");
        shine.SetActive(false);
        shine.AddComponent<ParticleSystem>();
        EngineLoop.RegisterAsset("Particle System - Star Shine", shine);
    }
}
