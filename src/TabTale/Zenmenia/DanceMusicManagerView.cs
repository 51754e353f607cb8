/*
 * Slides a music item list between shown and hidden x positions and closes it automatically after
 * a deadline. Each opening path moves m_MusicListCloseTime forward: the MusicListOpen button by 6
 * seconds, openMusicListTimeSignal and the startup coroutine by 3. The coroutine's per-frame loop
 * hides the list once unscaled time passes that deadline, unless musicListHoldSignal is holding
 * it. m_IsItemListShowing is the shared flag that keeps repeated shows or hides from running
 * twice. Unscaled time and tweens that ignore time scale keep this working while the game is
 * paused.
 */
using System;
using System.Collections;
using UnityEngine;
using TabTale;
using UnityEngine.UI;
using TabTale.Plugins;
using System.Collections.Generic;

namespace TabTale.Zenmenia {
    public class DanceMusicManagerView : GameView
    {
        [Inject]
        public GameData gameData { set; get; }
        [Inject]
        public GameMainController mainController { set; get; }
        [Inject]
        public GamePluginManager pluginManager { set; get; }

        [SerializeField]
        GameMusicControl m_MusicControl;
        [SerializeField]
        GameObject m_MusicItemList;
        [SerializeField]
        GameObject m_MusicPluginItem;

        /// <summary>
        /// Not assigned in this class, so the shown position is local x 0.
        /// </summary>
        float m_MusicItemListShowPosX;
        float m_MusicItemListHidePosX = 154;

        bool m_IsItemListShowing = true;
        float m_MusicListCloseTime;
        bool m_MusicListIsHolding;

        Coroutine autoCloseItemCoroutine;

        protected override void OnRegister()
        {
            base.OnRegister();
            InitItemList();
            autoCloseItemCoroutine = StartCoroutine(AutoCloseItemListLoop());
        }

        protected override void AddListeners()
        {
            base.AddListeners();
            TallenorSignals.tallenorUIButtonNameSignal.AddListener(ProcessNameButtonClick);
            gameData.openMusicListTimeSignal.AddListener(ShowToItemListOnThreeSeconds);
            gameData.musicListHoldSignal.AddListener(HoldMusicList);
        }

        protected override void RemoveListeners()
        {
            TallenorSignals.tallenorUIButtonNameSignal.RemoveListener(ProcessNameButtonClick);
            gameData.musicListHoldSignal.RemoveListener(HoldMusicList);
            gameData.openMusicListTimeSignal.RemoveListener(ShowToItemListOnThreeSeconds);
            base.RemoveListeners();
        }

        void InitItemList()
        {
            var pos = m_MusicItemList.transform.localPosition;
            pos.x = m_MusicItemListHidePosX;
            m_MusicItemList.transform.localPosition = pos;

            // Marked as showing although it starts at the hidden x. With the deadline still 0, the
            // loop's first check hides it unless the guide is over, in which case startup slides
            // it in for 3 seconds.
            m_IsItemListShowing = true;

            // In the macOS editor, the plugin availability check and the impression events are
            // skipped.
            if (Application.platform == RuntimePlatform.OSXEditor)
                return;

            if (!m_MusicControl.MusicPluginIsAvailable)
            {
                // The grid's parent shrinks by one cell height so the hidden plugin item leaves no
                // gap.
                var gridLayOut = m_MusicPluginItem.GetComponentInParent<GridLayoutGroup>();
                var rect = (RectTransform)gridLayOut.transform;
                rect.SetHeight(rect.GetHeight() - gridLayOut.cellSize.y);
                m_MusicPluginItem.SetActive(false);
            }
            else if (!GameMainController.Instance.isGuideOver)
            {
                pluginManager.LogEvent("First_Time_Flow_UM_Upload_Music_Button_Impression");
            }
            else
            {
                pluginManager.LogEvent("UM_Upload_Music_Button_Impression");
            }
        }

        void ShowToItemList()
        {
            if (m_IsItemListShowing)
                return;
            m_IsItemListShowing = true;
            // A manual open stays up 6 seconds; the timed open below uses 3.
            DelayMusicListCloseTime(6);

            MoveObject(m_MusicItemList, m_MusicItemListShowPosX);
        }
        void ShowToItemListOnThreeSeconds()
        {
            if (m_IsItemListShowing)
                return;
            m_IsItemListShowing = true;

            DelayMusicListCloseTime(3);

            MoveObject(m_MusicItemList, m_MusicItemListShowPosX);
        }

        void HideItemList()
        {
            if (!m_IsItemListShowing)
                return;
            m_IsItemListShowing = false;

            MoveObject(m_MusicItemList, m_MusicItemListHidePosX);
        }

        void MoveObject(GameObject go, float posX, Action endAction = null)
        {
            // Cancelling any running tween first keeps a show and a hide from fighting over the
            // position.
            LeanTween.cancel(go);
            var tween = LeanTween.moveLocalX(go, posX, 0.3f);
            tween.setIgnoreTimeScale(true);
            tween.onComplete = endAction;
        }

        public void DelayMusicListCloseTime(float delayTime)
        {
            // The deadline is absolute in unscaled time: at 10.0 with delay 6, the loop hides the
            // list on the first frame at or after 16.0.
            m_MusicListCloseTime = Time.unscaledTime + delayTime;
        }

        void HoldMusicList(bool hold)
        {
            m_MusicListIsHolding = hold;
            // Releasing a hold grants 6 more seconds instead of closing at once.
            if (!hold)
                DelayMusicListCloseTime(6);
        }

        IEnumerator AutoCloseItemListLoop()
        {
            // Nothing moves until the scene transition finishes.
            while (!mainController.SceneTranstionFinished)
                yield return new WaitForEndOfFrame();

            if(mainController.isGuideOver)
            {
                MoveObject(m_MusicItemList, m_MusicItemListShowPosX);
                DelayMusicListCloseTime(3);
            }

            // Items of the DesignStage step whose name equals currMusicModelName mark themselves
            // selected, highlighting the current track.
            gameData.curDanceItemSelectSignal.Dispatch(DanceStep.DesignStage, gameData.currMusicModelName);

            while (true)
            {
                yield return new WaitForEndOfFrame();

                // A hold only delays closing; once it is released, the deadline set by
                // HoldMusicList applies.
                if (m_IsItemListShowing && !m_MusicListIsHolding && Time.unscaledTime >= m_MusicListCloseTime)
                    HideItemList();
            }
        }

        void ProcessNameButtonClick(string buttonName)
        {
            switch (buttonName)
            {
                case "MusicListOpen":
                    // MusicListOpen toggles the list, while a tap on the blank area only ever
                    // hides it.
                    if (m_IsItemListShowing)
                        HideItemList();
                    else
                        ShowToItemList();
                    break;
                case "BlankArea":
                    Debug.LogError("BlankArea");
                    HideItemList();
                    break;
            }
        }
    }
}
