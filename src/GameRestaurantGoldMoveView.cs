/*
 * Runs a gold coin from its entrance to its collection. Update drives a timed sequence. First the
 * move animation plays: GoldLeftMove for a left coin in the Clinic, otherwise GoldMove. 2.7 s
 * later the star particles start and a GoldPunch shake repeats every 2 or 3 s. destoryTime seconds
 * after that, the coin flies off by itself. Clicking the coin, or dragging across coins, calls
 * FlyToTarget sooner. The flight dispatches value through GoldMoveFinishSignal and destroys the
 * coin's parent.
 */
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameRestaurantGoldMoveView : GameView, IPointerClickHandler, IDragHandler, IEndDragHandler
{
    public ParticleSystem starPar;
    public bool isLeft;
    public int value;

    public bool isPlaingAni = false;
    private Camera uiCamera;

    [Inject]
    public GoldMoveFinishSignal mGoldMoveFinishSignal { get; set; }

    [Inject]
    public GameData mGameData { get; set; }

    [Inject]
    public TabTale.SoundManager soundManager { get; set; }

    private float destoryTime = 4.0f;

    protected override void OnRegister()
    {
        base.OnRegister();
        uiCamera = GameObject.Find("Camera_UI").GetComponent<Camera>();
    }

    protected override void OnUnRegister()
    {
        // Restores dress dragging in case the coin goes away during a drag that set it false.
        mGameData.dressCanDrag = true;
        base.OnUnRegister();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        FlyToTarget();
    }

    public void OnDrag(PointerEventData eventData)
    {
        mGameData.dressCanDrag = false;
        // Every coin under the pointer, this one included, that is not already flying starts
        // flying.
        List<GameRestaurantGoldMoveView> tempAll = GoldGetComponents<GameRestaurantGoldMoveView>(uiCamera, eventData.position);
        foreach (GameRestaurantGoldMoveView var in tempAll)
        {
            if (var.isPlaingAni) continue;
            var.FlyToTarget();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        mGameData.dressCanDrag = true;
    }

    private int curStatusIndex = 0;
    private bool isPlayDownAudio = false;

    private void Update()
    {
        if (!isPlayDownAudio)
        {
            // Plays the landing sound once, on the first frame that local y lies between 110 and
            // 130.
            if (Mathf.Abs(transform.localPosition.y - 120) < 10)
            {
                isPlayDownAudio = true;
                soundManager.PlaySound(CustomSoundMapping.Map.GoldDown, SoundLayer.Main, false);
            }
        }

        // State 0 runs the timed sequence. FlyToTarget switches to state 1, which does nothing.
        switch (curStatusIndex)
        {
            case 0:
                if (timeRecord < Time.time)
                {
                    PlayTargetAnimation();
                }
                break;
            case 1:
                break;
        }

        PlayShakePosition();
    }

    private float timeRecord = 0;
    private bool playShakePos = false;
    private int playAnimStepIndex = 0;
    private float shakePosTimeRecord = 0;

    private void PlayTargetAnimation()
    {
        switch (playAnimStepIndex)
        {
            case 0:
                // For a first call at t = 0, step 0 sets the next time to 2.7. Step 1 runs just
                // after 2.7 and sets about 6.7, and step 2 then flies. Step 3 has no case, so the
                // sequence ends there.
                timeRecord = Time.time + 2.7f;
                if (isLeft && mGameData.CurSceneID == GameSceneID.Clinic)
                {
                    GetComponent<Animation>().Play("GoldLeftMove");
                }
                else
                {
                    GetComponent<Animation>().Play("GoldMove");
                }
                playAnimStepIndex = 1;
                break;
            case 1:
                starPar.Play();
                playShakePos = true;
                playAnimStepIndex = 2;
                timeRecord = Time.time + destoryTime;
                // The int overload of Random.Range excludes its maximum, so the interval is 2 or 3
                // seconds.
                shakePosTimeRecord = Time.time + Random.Range(2, 4);
                break;
            case 2:
                FlyToTarget();
                playAnimStepIndex = 3;
                break;
        }
    }

    private void PlayShakePosition()
    {
        if (playShakePos && shakePosTimeRecord < Time.time)
        {
            shakePosTimeRecord = Time.time + Random.Range(2, 4);
            GetComponent<Animation>().Play("GoldPunch");
        }
    }

    public void FlyToTarget()
    {
        curStatusIndex = 1;
        isPlayDownAudio = true;
        playShakePos = false;
        // The animation and the shaking stop even when the guard below returns.
        GetComponent<Animation>().Stop();
        // A starting flight clears raycastTarget and sets isPlaingAni, so a coin flies only once
        // however many clicks or drags reach it.
        if (!GetComponent<Image>().raycastTarget || isPlaingAni)
            return;
        StartToTarget();
    }

    void StartToTarget()
    {
        GetComponent<Image>().raycastTarget = false;
        isPlaingAni = true;
        if (GameObject.Find("statesIcon") != null)
        {
            // An empty object in the coin's parent, placed at statesIcon's world position, turns
            // that point into the coin's local space. Without statesIcon nothing moves, yet the
            // coin stays flagged as playing.
            GameObject tempTargetObj = new GameObject();
            tempTargetObj.transform.parent = transform.parent;
            tempTargetObj.transform.position = GameObject.Find("statesIcon").transform.position;
            Vector3[] path = new Vector3[4];
            path[0] = transform.localPosition;
            path[3] = tempTargetObj.transform.localPosition;
            path[1] = new Vector3((transform.localPosition.x + tempTargetObj.transform.localPosition.x) / 2,
                (transform.localPosition.y + tempTargetObj.transform.localPosition.y) / 2, 0);
            path[2] = path[1];
            Hashtable hash = new Hashtable();
            hash.Add("path", path);
            LeanTween.moveLocal(transform.gameObject, path, 0.8f);
            LeanTween.scale(transform.gameObject, new Vector3(0.48f, 0.48f, 0), 0.8f).setOnComplete(GoldDestorySelf);
        }
    }

    void GoldDestorySelf()
    {
        mGoldMoveFinishSignal.Dispatch(value);
        soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main, false);
        Destroy(transform.parent.gameObject);
    }


    /// <summary>
    /// Collects T from every 3D collider hit within 1000 units along the camera ray through
    /// ScreenPos. It searches each hit object and its children. The list is empty when nothing is
    /// hit, and one component can appear twice when several hit colliders lead to it.
    /// </summary>
    public static List<T> GoldGetComponents<T>(Camera camera, Vector3 ScreenPos) where T : MonoBehaviour
    {
        Ray ray = camera.ScreenPointToRay(ScreenPos);
        RaycastHit[] tempHits = Physics.RaycastAll(ray, 1000.0f);
        List<RaycastHit> tempList = new List<RaycastHit>(tempHits);
        List<T> temp = new List<T>();
        foreach (RaycastHit hit in tempList)
        {
            T tempItem = hit.transform.GetComponentInChildren<T>();
            if (tempItem != null)
            {
                temp.Add(tempItem);
            }
        }

        return temp;
    }
}
