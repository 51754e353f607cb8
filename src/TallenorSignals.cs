/*
 * Holds the game's global event channels as static StrangeIoC signals, so any view or command can
 * dispatch or listen without holding a reference to the other side. Each field is created once,
 * when the class is first used, and lives for the whole run. A listener added here stays until it
 * is removed, so components that add listeners on register must remove them on unregister, as
 * TallenorUIButtonView does. The generic arguments give the payload each Dispatch hands to the
 * listeners.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class TallenorSignals
{
	/// <summary>
	/// Buttons report a click on the name and ID signals here. The two Handle signals run the other
	/// way: they tell every registered button whose name or ID matches to click itself. Because the
	/// two pairs are separate, a simulated click is reported without coming back in as another
	/// simulated click.
	/// </summary>
	public static Signal<string> tallenorUIButtonNameSignal = new Signal<string>();
	public static Signal<TallenorUIButtonId> tallenorUIButtonIdSignal = new Signal<TallenorUIButtonId>();
	public static Signal<string> tallenorUIButtonHandleNameSignal = new Signal<string>();
	public static Signal<TallenorUIButtonId> tallenorUIButtonHandleIdSignal = new Signal<TallenorUIButtonId>();

	/// <summary>
	/// TallenorUIPopupView dispatches the open signals with true from Start and with false once its
	/// close animation has finished. The hide signals fire earlier, as the close animation begins,
	/// and carry no flag.
	/// </summary>
	public static Signal<string, bool> tallenorPopupOpenByNameSignal = new Signal<string, bool>();
	public static Signal<string> tallenorPopupHideByNameSignal = new Signal<string>();
	public static Signal<TallenorUIPopupId, bool> tallenorPopupOpenByIdSignal = new Signal<TallenorUIPopupId, bool>();
	public static Signal<TallenorUIPopupId> tallenorPopupHideByIdSignal = new Signal<TallenorUIPopupId>();

	/// <summary>
	/// Finger-input channels. Two-finger drags reuse the DragGesture payload but travel on their
	/// own signal, so DragGestureSignal listeners do not receive them.
	/// </summary>
	public static Signal<TapGesture> TapGestureSignal = new Signal<TapGesture>();
	public static Signal<DragGesture> DragGestureSignal = new Signal<DragGesture>();
	public static Signal<PinchGesture> PinchGestureSignal = new Signal<PinchGesture>();
	public static Signal<SwipeGesture> SwipeGestureSignal = new Signal<SwipeGesture>();
	public static Signal<DragGesture> TwoFingerDragGestureSignal = new Signal<DragGesture>();
	public static Signal<FingerDownEvent> DownEventSignal = new Signal<FingerDownEvent>();
	public static Signal<FingerUpEvent> UpEventSignal = new Signal<FingerUpEvent>();
	public static Signal<bool> EnableFingerGestureSignal = new Signal<bool>();

	/// <summary>
	/// Parameterless Signal instances such as the ones below carry no data; listeners learn only
	/// that the event happened.
	/// </summary>
	public static Signal<bool> sceneLockMaskSignal = new Signal<bool>();
	public static Signal refreshButtonRvSignal = new Signal();
	public static Signal updatePriceSignal = new Signal();
	public static Signal StorePopupCloseSignal = new Signal();
	public static Signal<int> sceneLockAutoToMiniStore = new Signal<int>();

	public static Signal<string, bool> ClinicScenePlayCharacterSound = new Signal<string, bool>();

	public static Signal<int> GoldFlyToScoreBarFinishSignal = new Signal<int>();
	public static Signal GoldScoreBarResetSignal = new Signal();
	/// <summary>
	/// Carries two int values in a fixed argument order, which dispatcher and listeners must agree
	/// on.
	/// </summary>
	public static Signal<int, int> GenerateStarSingal = new Signal<int, int>();
	public static Signal GameGenerGiftSignal = new Signal();
	public static Signal FinishedStarCompleteSignal = new Signal();
	public static Signal TallenorCloseAllStoryDialog = new Signal();

	public static Signal<AssetCategoryType> playDressAnimByTypeSignal = new Signal<AssetCategoryType>();
	public static Signal<TallenorAssetData> uiItemSelectSignal = new Signal<TallenorAssetData>();
	public static Signal<TallenorUICategoryData> uiCategorySelectSignal = new Signal<TallenorUICategoryData>();

	public static Signal GymSelectGrade = new Signal();
	public static Signal<int> GymShowSendScoreSignal = new Signal<int>();
	public static Signal GymMissSignal = new Signal();
	public static Signal GymClickPerfectSignal = new Signal();
	/// <summary>
	/// The Gym click and star signals pair an int with a Vector3, in that argument order.
	/// </summary>
	public static Signal<int, Vector3> GymClickButtonSignal = new Signal<int, Vector3>();
	public static Signal<int, Vector3> GymGenerateStarSignal = new Signal<int, Vector3>();

	public static Signal<bool> HairSalonPlayItemAnimationSignal = new Signal<bool>();
	public static Signal<AssetColorType> HairSalonChangeHairColorSignal = new Signal<AssetColorType>();
	public static Signal<bool> HairSalonPlayIdleAniSignal = new Signal<bool>();
	/// <summary>
	/// Hair salon channels mix plain notifications with payloads of enum values, ints or a whole
	/// SalonItemData.
	/// </summary>
	public static Signal<int> HairSalonChangeNextItemSignal = new Signal<int>();
	public static Signal<HairType> HairSalonChangeHairTypeSignal = new Signal<HairType>();
	public static Signal<int> HairSalonChangePreviousItemSignal = new Signal<int>();
	public static Signal HairSalonChangeMaterialColorSignal = new Signal();
	public static Signal HairSalonBacteriaCountAddSignal = new Signal();
	public static Signal HairSalonCloseBactrtiaPanleSignal = new Signal();
	public static Signal<GameSalonItemId> HairSalonChangeButtonSelectSignal = new Signal<GameSalonItemId>();
	public static Signal<int> HairSalonSetWaterActiveSignal = new Signal<int>();
	public static Signal HairSalonSelectItemSignal = new Signal();
	public static Signal<SalonItemData> HairSalonChangeHairTypeColorSignal = new Signal<SalonItemData>();
	public static Signal HairSalonChangeHeadDressSignal = new Signal();

	public static Signal TallenorCharacterNameChangeSingal = new Signal();

	public static Signal<TallenorAssetData> initMakeupDragToolSignal = new Signal<TallenorAssetData>();
	public static Signal hideMakeupDragToolSignal = new Signal();
	/// <summary>
	/// The payload order is the AssetCategoryType first, then a string.
	/// </summary>
	public static Signal<AssetCategoryType, string> MakeupCategoryOverSignal = new Signal<AssetCategoryType, string>();

	public static Signal<Vector3, bool> PhotoStudioBgImageMoveSignal = new Signal<Vector3, bool>();
	/// <summary>
	/// The bool travels alongside the background type or position, so one dispatch carries both.
	/// </summary>
	public static Signal<PhotoBgType, bool> PhotoInitBgImageByTypeSignal = new Signal<PhotoBgType, bool>();

	public static Signal<bool, AssetCategoryType> SpaShowOrHidePlateSignal = new Signal <bool, AssetCategoryType>();
	public static Signal<bool> SpaNozzleStatusSignal = new Signal<bool>();
	public static Signal<AssetCategoryType> SpaCategoryButtonSelectByNameSignal = new Signal<AssetCategoryType>();
	public static Signal<AssetCategoryType> SpaCategoryOverSignal = new Signal<AssetCategoryType>();
	/// <summary>
	/// Carries the GameObject to move together with the target Vector3, so the listener is told
	/// which object as well as where.
	/// </summary>
	public static Signal<GameObject, Vector3> SpaMoveModelByPosSignal = new Signal<GameObject, Vector3>();
	public static Signal<AssetCategoryType, bool> ShowOrHideToolTipSignal = new Signal<AssetCategoryType, bool>();
	public static Signal<AssetCategoryType> SpaCategorySelectSignal = new Signal<AssetCategoryType>();
}
