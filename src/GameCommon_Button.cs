/*
 * Enumerations for the UI layer: button layers and click kinds, button and popup ids, gesture
 * phases, colors, door and drag states, distance units, store kinds, dance steps and types,
 * color-change options, cover indices and step markers. Several enums start groups at explicit
 * values, and the members after each one count up from it.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Because this is a flag set, None takes bit 1 rather than 0 and is a flag of its own; All is 6,
/// which covers UI and Popup but not None.
/// </summary>
[System.Flags]
public enum ButtonLayerType{
	None = 1,
	UI = 2,
	Popup = 4,
	All = 2 | 4,
}
public enum ButtonType{
	None = 0,
	One = 1,
	Double = 2,
}

public enum TallenorUIButtonId {
	None,

	// CoverPage
	PrivacyPolicy,
	BackHome,   // 这个Id在框架中没用到
	NextScene,

	BubbleButton,
	TestButton,
	StoryButton,
	TermsOfUse,
	/// <summary>
	/// The cover page ids before this count from 0, ending with TermsOfUse at 7; CoverPage_Start
	/// jumps to 10.
	/// </summary>
	CoverPage_Start = 10,

	// Map
	Map_CoverPage = 20,
	/// <summary>
	/// The map ids run from 20 up to Map_ButtonStore at 33.
	/// </summary>
	Map_Dressup,
	Map_Makup,
	Map_Spa,
	Map_Store,
	Map_Photo,
	Map_CoverShot,
	Map_Role,
	Map_Resturant,
	Map_Clinic,
	Map_HairSalon,
	Map_Show,
	Map_GYM,
	Map_ButtonStore,
	// Rate Us
	RateUs_Close = 50,
	RateUs_Later,
	RateUs_RateNow,

	//Clinic
	Clinic_OpenMenu = 60,
	Clinic_CloseMenu,
	//剧情
	Intro = 70,

	//photo
	Photo_SwitchToCamera = 80,
	/// <summary>
	/// The photo ids run from 80 up to Photo_ParticleEffect at 85.
	/// </summary>
	Photo_ChangeCamera,
	Photo_SwitchToImageBg,
	Photo_PickImageByAlbum,
	Photo_ScreenShot,
	Photo_ParticleEffect,
}

public enum TallenorUIPopupId {
	None,
	RateUs = 1,
	CoverPage_AgeGate = 10
}

public enum ContinuousGesturePhase
{
	None = 0,
	Started,
	Updated,
	Ended,
}
//基本颜色(常用于设置联系人的颜色 , 至少15种)
public enum Colors {
	aqua,   black,   blue,   brown,
	cyan,    darkblue,   fuchsia,   green,
	grey,   lightblue,   lime,    magenta,
	maroon,   navy,   olive,    purple,
	red,   silver,    teal,   white,
	yellow,
}

// TallenorUIAnimation
public enum DoorState {
	None,
	OpenState,
	CloseState,
	NeesShowAnim
}

public enum DragDir{
	None,
	Horiz,
	Ver
}
public enum DistanceUnit
{

	/// Distance interpreted in pixel units.

	Pixels,
	
	/// Distance interpreted in inches.

	Inches,
	
	/// Distance interpreted in centimeters.

	Centimeters
}
public enum TallenorStoreType
{
	Normal,
	
	Mini,
	
	MapBuildingStore,

	MapButtonStore,

	NotFullStarStore,

	DanceBetterStore,

	CoverpageButtonStore,
}
public enum DanceAnimationType
{
	None = 0, 
	TypeA,
	TypeB,
	All,
}
public enum DanceStep{
	None = 0,
	Start,
	DesignStage,
	DesignDance,
	PlayDance,
	Finished,
	ShowFinalScore,
	ViewVideo,
	Replay,
	ShowStorePack,
}
public enum ChangeColorType
{
	White,
	Red,
	Blue,
	Green,
	Yellow,
	Appear,
	Disappear,
	UnSelect,
	BeDefault,
}

public enum CCColorType{
	None= 0,
	Red,
	Blue,
	Green,
	Yellow,
	Purple,
	Powder,
	Young,
	Orange,
	Naturals,
	Azure,
}

public enum CoverIndex{
	/// <summary>
	/// None is -1 so that 0 can stand for the first cover.
	/// </summary>
	None = -1,
	Obsalin_ID = 0,
	Ella_ID = 1,
	TallenorBook_ID = 2,
}

public enum PhotoDoorState {
	Open = 0,
	Close,
	NeedOpen,
	NeedClose,
}

public enum StepStats {
	None =0,
	Step_0,
	Step_1,
	Step_2,
	Step_3,
	Step_4,
	Step_5,
}
