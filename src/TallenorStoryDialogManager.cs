/*
 * Shows story dialogs under a shared parent and an optional blocking mask, with one registered
 * instance reachable through Instance. Each dialog coroutine loads an item prefab from Resources,
 * subscribes the item to the mask-click signal, waits for the item's own coroutines to finish,
 * then clears the signal, destroys the item and hides the mask. OnMaskClose forwards mask clicks
 * to every subscribed item. The close-all story signal tears down every child item and the mask at
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using  UnityEngine;
using System.Linq;
using strange.extensions.signal.impl;

public class TallenorStoryDialogManager:  TabTale.GameView
{
    /// <summary>
    /// Set by the first view to register; later views never replace it.
    /// </summary>
    private static TallenorStoryDialogManager instance = null;
    public static TallenorStoryDialogManager Instance
    {
        get{return instance;}
    }
    [SerializeField]Transform m_ItemParent;
    [SerializeField]GameObject m_Mask;

  /// <summary>
  /// Dispatched by OnMaskClose; items shown by ShowDialog or ShowChatDialog subscribe their
  /// OnMaskClick to it while they are on screen.
  /// </summary>
  Signal mMaskClose = new Signal();
    [Inject]
    public TabTale.SoundManager soundManager { get; set;}

    public bool isUseMask{get{return m_Mask.activeSelf;}}

    protected override void OnRegister()
    {
      base.OnRegister();
      // A second registering view destroys only this component and returns, so Instance keeps
      // pointing at the first.
      if(instance!=null)
      {
        GameObject.Destroy(this);
        return;
      }
      m_Mask.SetActive(false);
      instance = this;
    }
    protected override void OnUnRegister()
    {
      base.OnUnRegister();
    }

    protected override void AddListeners()
    {
      base.AddListeners();
      TallenorSignals.TallenorCloseAllStoryDialog.AddListener(CleanAllDialog);
    }
    protected override void RemoveListeners()
    {
      TallenorSignals.TallenorCloseAllStoryDialog.RemoveListener(CleanAllDialog);
      base.RemoveListeners();
    }

    /// <summary>
    /// Finishes only after the item's Show coroutine does, so callers can yield on it to wait for
    /// the dialog to close.
    /// </summary>
    public IEnumerator ShowDialog(TallenorStoryDialogDataModel pData,Action pButtonClose = null)
    {
        
        if(pData.hasMask){
            m_Mask.SetActive(true);
        }
        var tItemControl = GameObject.Instantiate(Resources.Load<TallenorStoryDialogItemControl>(pData.ItemPerfabPath));
        tItemControl.transform.SetParent(m_ItemParent);
        mMaskClose.AddListener(tItemControl.OnMaskClick);

        yield return StartCoroutine(tItemControl.Show(pData,pButtonClose));
        // Removes every subscriber, not just this item's.
        mMaskClose.RemoveAllListeners();
        GameObject.Destroy(tItemControl.gameObject);
        tItemControl = null;
        m_Mask.SetActive(false);
        
    }

    public IEnumerator ShowChatDialog(TallenorStoryDialogDataModel pData1,TallenorStoryDialogDataModel pData2)
    {
        if(pData1.hasMask || pData2.hasMask){
            m_Mask.SetActive(true);
        }
        var tItemControlFirst = GameObject.Instantiate(Resources.Load<TallenorStoryDialogItemControl>(pData1.ItemPerfabPath));
        tItemControlFirst.transform.SetParent(m_ItemParent);
        mMaskClose.AddListener(tItemControlFirst.OnMaskClick);


        var tItemControlSecond = GameObject.Instantiate(Resources.Load<TallenorStoryDialogItemControl>(pData2.ItemPerfabPath));
        tItemControlSecond.transform.SetParent(m_ItemParent);
        mMaskClose.AddListener(tItemControlSecond.OnMaskClick);

        // Both items start Init together, but this method waits only on the second one.
        StartCoroutine(tItemControlFirst.Init(pData1));
        yield return StartCoroutine(tItemControlSecond.Init(pData2));
        // Items take turns per index, first then second; with 3 and 5 texts, tMax is 5 and
        // ControlShow runs for indices 0 to 4 on both items.
        int tMax = Mathf.Max(pData1.contentTexts.Length,pData2.contentTexts.Length);
        for(int i = 0 ;i< tMax; i ++)
        {
            yield return StartCoroutine(tItemControlFirst.ControlShow(pData1,i));
            yield return StartCoroutine(tItemControlSecond.ControlShow(pData2,i));
        }
        StartCoroutine(tItemControlFirst.OutAnimation(pData1));
        yield return StartCoroutine(tItemControlSecond.OutAnimation(pData2));
        mMaskClose.RemoveAllListeners();
        GameObject.Destroy(tItemControlFirst.gameObject);
        tItemControlFirst = null;
        GameObject.Destroy(tItemControlSecond.gameObject);
        tItemControlSecond = null;

        m_Mask.SetActive(false);
    }

    public void OnMaskClose()
    {      
        Debug.LogError("OnMaskClick1111");
        mMaskClose.Dispatch();
    }

    private void CleanAllDialog()
    {
      m_Mask.SetActive(false);
      // Destroy takes effect at frame end, so childCount stays fixed while this loop walks it.
      for(int i = 0;i<m_ItemParent.childCount;i++)
      {
        GameObject.Destroy(m_ItemParent.GetChild(i).gameObject);
      }    
      mMaskClose.RemoveAllListeners();
    }






}
