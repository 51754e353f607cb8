/*
 * Shows a timed hint for one restaurant item when RestaurantTipSignal arrives with true. The hint
 * blinks the children of TipTrans and slides a hand from just below the item to targetPos. The two
 * coroutines run side by side, and each lasts 4.5 seconds. A false signal stops both, cancels the
 * hand tween and hides everything. initPos is shared between SetInitPos and StartHandTip.
 */
using UnityEngine;
using System.Collections;
using System;
using TabTale;
public class GameRestaurantTipView : GameView
{
    public Transform TipTrans;
    public Transform handTrans;
    public Vector3 targetPos;
    /// <summary>
    /// These are indexed by item: Hamburg 0, Cake 1, Salad 2, Juice 3, coffee 4.
    /// </summary>
    public Transform[] ItemTrans;
    private Vector3 initPos = Vector3.zero;
    #region Signals
    [Inject]
    public RestaurantTipSignal mRestaurantTipSignal { get; set; }

    #endregion
    protected override void OnRegister()
    {
        base.OnRegister();

        mRestaurantTipSignal.AddListener(SetTipState);
    }
    protected override void OnUnRegister()
    {
        mRestaurantTipSignal.RemoveListener(SetTipState);
        base.OnUnRegister();
    }


    private void SetTipState(GameRestaurantItemId itemid, Boolean state)
    {

        if (state)
        {
            // Both coroutines run up to their first wait before SetInitPos executes, so the first
            // hand pass reads the initPos left from the previous call.
            StartCoroutine("StartTip");
            StartCoroutine("StartHandTip");
            SetInitPos(itemid);

        }
        else
        {
            // The coroutines are stopped by string name, which matches how they were started.
            StopCoroutine("StartTip");
            StopCoroutine("StartHandTip");
            // Cancelling the tween stops the hidden hand from going on moving.
            LeanTween.cancel(handTrans.gameObject);
            OpenOrCloseTipTrans(false);
            SetInitPos(itemid);
            handTrans.gameObject.SetActive(false);
        }
    }


    private void SetInitPos(GameRestaurantItemId itemid)
    {
        switch (itemid)
        {
            case GameRestaurantItemId.Cake:
                handTrans.position = ItemTrans[1].position;
                break;
            case GameRestaurantItemId.coffee:
                handTrans.position = ItemTrans[4].position;
                break;
            case GameRestaurantItemId.Hamburg:
                handTrans.position = ItemTrans[0].position;
                break;
            case GameRestaurantItemId.Juice:
                handTrans.position = ItemTrans[3].position;
                break;
            case GameRestaurantItemId.Salad:
                handTrans.position = ItemTrans[2].position;
                break;
            default:
                break;
        }
        // The hand starts 90 local units below the item. For an item with no case, the hand stays
        // where it was and is still lowered by 90 on each call.
        initPos = handTrans.localPosition - new Vector3(0, 90.0f, 0);
        handTrans.localPosition = initPos;
    }

    IEnumerator StartTip()
    {
        // This blinks three times: off for 0.5 s, then on for 1 s, and it ends off after 4.5 s.
        OpenOrCloseTipTrans(false);
        yield return new WaitForSeconds(0.5f);
        OpenOrCloseTipTrans(true);
        yield return new WaitForSeconds(1.0f);
        OpenOrCloseTipTrans(false);
        yield return new WaitForSeconds(0.5f);
        OpenOrCloseTipTrans(true);
        yield return new WaitForSeconds(1.0f);
        OpenOrCloseTipTrans(false);
        yield return new WaitForSeconds(0.5f);
        OpenOrCloseTipTrans(true);
        yield return new WaitForSeconds(1.0f);
        OpenOrCloseTipTrans(false);

    }
    IEnumerator StartHandTip()
    {
        handTrans.gameObject.SetActive(true);
        handTrans.localPosition = initPos;
        // Each slide takes 1 s and is followed by a 0.5 s rest before the hand snaps back, so
        // three passes take 4.5 s.
        LeanTween.moveLocal(handTrans.gameObject, targetPos, 1.0f);
        yield return new WaitForSeconds(1.5f);

        handTrans.localPosition = initPos;
        LeanTween.moveLocal(handTrans.gameObject, targetPos, 1.0f);
        yield return new WaitForSeconds(1.5f);

        handTrans.localPosition = initPos;
        LeanTween.moveLocal(handTrans.gameObject, targetPos, 1.0f);
        yield return new WaitForSeconds(1.5f);
        handTrans.gameObject.SetActive(false);



    }
    private void OpenOrCloseTipTrans(Boolean state)
    {
        // Enumerating a Transform yields its direct children, so TipTrans itself stays active.
        foreach (var item in TipTrans)
        {
            (item as Transform).gameObject.SetActive(state);
        }
    }

}
