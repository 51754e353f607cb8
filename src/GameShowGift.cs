/*
 * Shows the finished-star popup when GameRequestGiftSignal reports a completed scene, and records
 * that scene in GameData. The listener is removed on the first gift, so one registration shows the
 * popup once. Start also restyles an existing statesIcon object: it clears that object's own image
 * and adds a child image showing the star sprite.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;
public class GameShowGift : GameView
{
    #region GameObject
    private GameObject gift;

    public GameObject StarPrefab;
    #endregion

    #region Signals
    [Inject]
    public GameRequestGiftSignal gameRequestGiftSignal { get; set; }
    #endregion

    #region Service
    [Inject]
    public SoundManager soundManager { get; set; }
    #endregion

    #region Model
    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }
    #endregion

    protected override void OnRegister()
    {
        base.OnRegister();
        gameRequestGiftSignal.AddListener(ShowGift);
    }
    void Start()
    {
        GameObject starFather = GameObject.Find("statesIcon");
        if (starFather != null && starFather.GetComponent<Image>() != null)
        {
            var sprite = Resources.Load<Sprite>("common_ico_star");
            starFather.GetComponent<Image>().color = Color.clear;
            // This places the icon at (130, -60) in local space and resets its scale before the
            // star child is added.
            starFather.transform.localPosition = new Vector3(130, -60, 0);
            starFather.transform.localScale = Vector3.one;

            GameObject go = new GameObject("Image_statesIcon");
            go.transform.SetParent(starFather.transform);
            Image image = go.AddComponent<Image>();
            image.sprite = sprite;
            image.SetNativeSize();
            image.transform.localPosition = Vector3.zero;
            // The star is sized to its native pixels and then shown at 60% of that size.
            image.transform.localScale = Vector3.one * 0.6f;
        }

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.W))
        {
            // Pressing W calls ShowGift for the Dress scene without the signal. Each press repeats
            // the popup and the record.
            ShowGift(GameSceneID.Dress);
        }
    }
    protected override void OnUnRegister()
    {
        gameRequestGiftSignal.RemoveListener(ShowGift);
        gift = null;
        StarPrefab = null;
        base.OnUnRegister();
    }
    void ShowGift(GameSceneID sceneID)
    {
        IModalHandle modal = modalityManager.Add(new AppModalHandle("UIPrefabs/FinishedStarPrefab", IModalMaskType.NonMasked), true, false);
        // Removing the listener here means any later signals are ignored until the view registers
        // again.
        gameRequestGiftSignal.RemoveListener(ShowGift);
        gameData.sceneIdList.Add(sceneID);
        gameData.AddCompleteScene(sceneID);
    }
}
