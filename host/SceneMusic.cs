// The song list popup of the dance and stage design, as its prefab holds it: a one-column grid, a
// song row prefab (title, artist, artwork, play icon, a hidden "selected" mark) and the notices.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    public static GameMusicPopupView MusicPopup(Transform parent)
    {
        GameObject row = UIPrefab("UIPrefabs/GameMusicSongItem");
        Fill(row.AddComponent<GameMusicSongItem>(), 1);
        row.transform.Find("m_SelectGo").gameObject.SetActive(false);

        GameObject go = new GameObject("GameMusicPopup");
        go.SetActive(false);
        go.transform.SetParent(parent, false);
        go.AddComponent<RectTransform>();
        GameMusicPopupView popup = go.AddComponent<GameMusicPopupView>();
        SetField(popup, "m_SongItemPrefab", row);
        SetField(popup, "m_SongGrid", UI(go.transform, "SongGrid", typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>());
        SetField(popup, "m_AppleMusicButton", UI(go.transform, "Button_AppleMusic", typeof(Image), typeof(TallenorUIButtonView)).GetComponent<TallenorUIButtonView>());
        SetField(popup, "closeButtonGo", UI(go.transform, "Button_Close", typeof(Image)));
        Fill(popup, 1);
        go.SetActive(true);
        return popup;
    }

}
