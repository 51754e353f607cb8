// The music pieces the scenes hold: the title screen's music switch, and the song list popup of
// the stage design, as its prefab holds it (a one-column grid, a song row prefab with title,
// artist, artwork, play icon and a hidden "selected" mark, the notices), hidden until the music
// list's upload item is tapped; its close button hides it again.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // On the title screen, whose music it turns back on.
    public static void MusicSwitch(Transform canvas)
    {
        GameObject button = UI(canvas, "MusicButton", typeof(Image));
        button.AddComponent<GameMusicSettingButtonView>().switchSprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
    }

    public static void SongList(Transform parent, GameObject uploadItem)
    {
        GameObject row = UIPrefab("UIPrefabs/GameMusicSongItem");
        Fill(row.AddComponent<GameMusicSongItem>(), 1);
        row.transform.Find("m_SelectGo").gameObject.SetActive(false);

        GameObject go = UI(parent, "GameMusicPopup");
        go.SetActive(false);
        GameMusicPopupView popup = go.AddComponent<GameMusicPopupView>();
        SetField(popup, "m_SongItemPrefab", row);
        SetField(popup, "m_SongGrid", UI(go.transform, "SongGrid", typeof(GridLayoutGroup)).GetComponent<GridLayoutGroup>());
        SetField(popup, "m_AppleMusicButton", UI(go.transform, "Button_AppleMusic", typeof(Image), typeof(TallenorUIButtonView)).GetComponent<TallenorUIButtonView>());
        GameObject close = UI(go.transform, "Button_Close", typeof(Image));
        SetField(popup, "closeButtonGo", close);
        Fill(popup, 1);
        OnTap(uploadItem, () => go.SetActive(true));
        OnTap(close, () => go.SetActive(false));
    }
}
