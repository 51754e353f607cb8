// The popup a paid scene (spa, clinic, photo) opens while it is not bought: a mask over the whole
// scene, taking every touch, with a lock on it; it leads to the mini store.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static GameObject SceneLockMaskPrefab()
    {
        GameObject root = Node(null, "SceneLockMaskPerfab", typeof(RectTransform), typeof(Image));
        root.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.5f);
        Node(root.transform, "Lock", typeof(Image));
        root.AddComponent<GameSceneLockMaskView>();
        return root;
    }
}
