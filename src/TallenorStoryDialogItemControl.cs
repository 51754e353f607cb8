using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// One speaker's bubble: Init, ControlShow each line, OutAnimation (Show does all three).
public class TallenorStoryDialogItemControl : MonoBehaviour
{
    [SerializeField] Text m_NameText;
    [SerializeField] Text m_ContentText;
    [SerializeField] GameObject m_Tip;
    [SerializeField] Button m_Button;

    private const float AnimTime = 0.3f;
    private TallenorStoryDialogDataModel mData;
    private bool mLineClosed;
    private bool mButtonClicked;

    public IEnumerator Show(TallenorStoryDialogDataModel pData, Action pButtonClose)
    {
        yield return Init(pData);
        for (int i = 0; i < pData.contentTexts.Length; i++)
        {
            yield return ControlShow(pData, i);
        }
        yield return OutAnimation(pData);
        if (mButtonClicked && pButtonClose != null)
        {
            pButtonClose();
        }
    }

    public IEnumerator Init(TallenorStoryDialogDataModel pData)
    {
        mData = pData;
        // A prefab without its parts (a blank placeholder) gets plain ones.
        if (m_NameText == null) m_NameText = NewPart("Name").AddComponent<Text>();
        if (m_ContentText == null) m_ContentText = NewPart("Content").AddComponent<Text>();
        if (m_Tip == null) m_Tip = NewPart("Tip");
        if (m_Button == null) m_Button = NewPart("Button").AddComponent<Button>();
        m_Button.onClick.AddListener(OnButtonClick);

        if (pData.itemRootPosition != Vector2.zero) transform.localPosition = pData.itemRootPosition;
        if (pData.TextRootPosition != Vector2.zero) m_ContentText.transform.localPosition = pData.TextRootPosition;
        m_NameText.text = pData.name;
        m_ContentText.gameObject.SetActive(false);
        m_Tip.SetActive(false);
        m_Button.gameObject.SetActive(false);
        yield return Scale(0f, 1f);
    }

    // Shows line pIndex until it closes; an empty line is a silent turn.
    public IEnumerator ControlShow(TallenorStoryDialogDataModel pData, int pIndex)
    {
        if (pIndex >= pData.contentTexts.Length || string.IsNullOrEmpty(pData.contentTexts[pIndex]))
        {
            yield break;
        }
        m_ContentText.gameObject.SetActive(true);
        m_ContentText.text = GameLocalization.Get(pData.contentTexts[pIndex]);
        m_Button.gameObject.SetActive(pData.buttonEnable);
        mLineClosed = false;
        mButtonClicked = false;
        float tStart = Time.time;
        TallenorDialogManager tManager = TallenorDialogManager.Instance;
        if (pData.backEvent)
        {
            tManager.timeCount = pData.autoClose ? tStart + pData.autoCloseTime : float.MaxValue;
        }
        while (!mLineClosed && this)
        {
            float tPassed = Time.time - tStart;
            m_Tip.SetActive(pData.tipEnable && tPassed >= pData.tipDelayTime);
            // The back key set timeCount to 0 before the line's time was up.
            if ((pData.autoClose && tPassed >= pData.autoCloseTime) || (pData.backEvent && tManager.timeCount == 0))
            {
                break;
            }
            yield return null;
        }
        if (pData.backEvent)
        {
            tManager.timeCount = 0;
        }
        if (this)
        {
            m_ContentText.gameObject.SetActive(false);
            m_Tip.SetActive(false);
            m_Button.gameObject.SetActive(false);
        }
    }

    public IEnumerator OutAnimation(TallenorStoryDialogDataModel pData)
    {
        yield return Scale(1f, 0f);
    }

    // A tap on the mask closes the shown line, unless the line waits for its button.
    public void OnMaskClick()
    {
        if (mData != null && mData.canClickMaskClose && !mData.buttonEnable)
        {
            mLineClosed = true;
        }
    }

    private void OnButtonClick()
    {
        mButtonClicked = true;
        mLineClosed = true;
    }

    private IEnumerator Scale(float pFrom, float pTo)
    {
        for (float t = 0; t < AnimTime && this; t += Time.deltaTime)
        {
            transform.localScale = Vector3.one * Mathf.Lerp(pFrom, pTo, t / AnimTime);
            yield return null;
        }
        if (this)
        {
            transform.localScale = Vector3.one * pTo;
        }
    }

    private GameObject NewPart(string pName)
    {
        GameObject tPart = new GameObject(pName);
        tPart.transform.SetParent(transform);
        return tPart;
    }
}
