/*
 * Defines the shared integer-backed enumerations the game uses for languages, characters, scenes,
 * dress-up and makeup categories, store products, buttons, layers and input phases. Most members
 * carry explicit values, so code that casts between these enums and ints, or stores them as
 * numbers, depends on those values staying fixed. Several enums rely on implicit numbering from
 * their first member, so inserting a member shifts every later value. Two enums are marked Flags
 * and combine by bitwise OR, and GameLayerMask builds its bits from GameLayer indices.
 */
using System;

/// <summary>
/// Values run contiguously from 0 to 11, so a cast from any int in that range lands on a named
/// language.
/// </summary>
public enum GameLanguage
{
    English = 0,//English
    ChineseSimplified = 1,//简体中文

    Japanese = 2,//日语
    Korean=3,//韩语

    ChineseTraditional = 4,//繁体中文
    Russia     =5,//俄语
    Spanish    =6,//西班牙语 
    Portuguese =7,//葡萄牙语
    French     =8,//法语  
    German     =9,//德国
    Italian    =10,//意大利语  
    Turkish    =11,//土耳其语    

}

//人物Enum
public enum GameCharacterTypes{
    None = 0,
    Ada = 1,
	Bella = 2,
	Kelly = 3,
	Regina = 4,
}

//社交网络
public enum SocialNetwork{
    NoNetwork = 0,
    Facebook = 1,
    GameCenter = 2,
    PlayServices = 3,
}

public enum GameBgMusicType{
    Default = 0,
    CoverAndMap= 1,
    Spa = 2,
    DressupAndMakeup = 3,
	Dance_Music = 4,
	Dance_Entrance = 5,
	Dance_Select = 6,
	Dance_Finished = 7,
	PhotoAndRole = 8,
	Wedding_Ceremony = 9,
}

public enum TeachStep
{
    None   = 0,	
	MapPartyFirstTip,
	MapPartySecondTip,
	DressupTip,
	MapSelectCharacter, 
	MapPartyInvitation,
	MapPartyRoomClick,
}

public enum TutorialProgress
{
    None = 0,
    Tutorial1,
    Tutorial2,
}

/// <summary>
/// Scene values are sparse: 14, 18, 19, 22 to 29, 31 to 99, 103 to 109 and 113 to 114 have no name,
/// so casting such an int yields an unnamed GameSceneID rather than failing.
/// </summary>
public enum GameSceneID{
	None = 0,

	CoverPage = 1,
	Map = 2,
	Dress = 3,
	Photo = 4,
	Contest = 5,
	Painting = 6,
	Party = 7,
	BirthdayCake=8,
	CupCake=9,
	WeddingCake=10,
	Drinks=11,
    PaintGame= 12,  
    Show     = 13,
    Nail     = 15,
    Clinic   = 16,
    Shaping  = 17, 
    Gym      = 20,
    CoverShoot = 21,
	Training = 30,
	
    Spa = 100,
	MakeUp = 101,
	HairSalon = 102,
	MainScene = 110,
	Home = 111,
	Restaurant = 112,
	Rank              = 115,
	Video             = 116,
	SelectCrew        = 117,
	Activity_Selection= 118,
	Playing_Saved_Video= 119,
	Dance             = 120,
	Store = 121,
}

/// <summary>
/// Members after None number implicitly, so Color is 1, HairType 2 and HeadDress 3.
/// </summary>
[System.Serializable()]
public enum SalonItemType
{
    None    = 0,
    Color,
    HairType,
    HeadDress
}
//头发类型 造型
[System.Serializable()]
public enum HairType
{
    /// <summary>
    /// Implicit numbering makes each member one below its suffix: Hair_02 is 1 and Hair_09 is 8,
    /// with Default at 0.
    /// </summary>
    Default = 0,
    Hair_02,
    Hair_03,
    Hair_04,
    Hair_05,
    Hair_06,
    Hair_07,
    Hair_08,
    Hair_09
}

//卡通形象
[System.Serializable()]
public enum GamePlayerTypes
{
    None   = 0,
    Face1   = 1,
    Face2   = 2,
    Face3   = 3,
    Face4   = 4
}   

[System.Serializable()]
public enum RoleMegaTypes
{
    None   = 0,
    Head   = 1,
    Eyecolor = 2,
    Eyebrow  = 3,
    Eyelash  = 4,
    Body     = 5
} 

/// <summary>
/// None is -1, leaving each PhotoN_ID equal to N, from 0 to 2.
/// </summary>
[System.Serializable()]
public enum PhotoIndex
{
    None = -1,
    Photo0_ID = 0,
    Photo1_ID =1,
    Photo2_ID =2
}  

//人物表情和动画参数
[System.Serializable()]
public enum TShowAniName
{
    /// <summary>
    /// AniName_TPoesN is always AniValue_TPoesN from TPoesAniValue plus 6; for example
    /// AniName_TPoes3 is 9 while AniValue_TPoes3 is 3.
    /// </summary>
    AniName_None  = 0,
    AniName_Stand = 1,
    AniName_Walk  = 2,   
    AniName_Error = 3,
    AniName_Win   = 4,
    AniName_Fall  = 5,
    AniName_Fall1 = 6,
    AniName_TPoes1= 7,
    AniName_TPoes2= 8,
    AniName_TPoes3= 9,
    AniName_TPoes4= 10,
    AniName_TPoes5= 11,
    
}   
//人物表情和动画参数
[System.Serializable()]
public enum TPoesAniValue
{
    AniValue_None = 0,
    AniValue_TPoes1 = 1,
    AniValue_TPoes2 = 2,
    AniValue_TPoes3 = 3,
    AniValue_TPoes4 = 4,
    AniValue_TPoes5 = 5,
}

[System.Serializable()]
public enum GameSalonItemId
{
	/// <summary>
	/// None is -1, so the tools number from 0 for Shampo to 5 for HeadDress.
	/// </summary>
	None = -1,
	Shampo = 0,
	Shower = 1,
	Drier = 2,
	Dye = 3,
	Comb = 4,
	HeadDress = 5,
}

[System.Serializable()]
public enum StoryPerfabType
{
    Left  = 0,
    Right = 1,
}

[Serializable]
public enum GameDressGroup
{ 
	/// <summary>
	/// None is declared last but holds -1; Random_Unlock, Random_Lock and Spa_Towel continue
	/// implicitly from Random_All as 2, 3 and 4.
	/// </summary>
	Basic = 0,    //原始服装
	Random_All = 1,
	Random_Unlock,
	Random_Lock,
	Spa_Towel, //Spa毛巾

	None = -1
}

[Serializable]
public enum GameDressMainCategory
{
    Non = 0,   
	Dressup,    
    Makeup,
	Skins,
    Spa,
	Role,
}

[Serializable]
public enum GameDressSubCategory
{
	/// <summary>
	/// Every member after Non numbers implicitly, so position alone sets each value: Longdress is
	/// 1, cheek 20, cleanser 30, Tops 38 and RoleChain 60. Inserting or reordering a member shifts
	/// all later values, which changes the meaning of any value already stored or compared as an
	/// int.
	/// </summary>
	Non = 0,

    //换装        
	Longdress, 
	Shortdress,
	Dress,      
	Skirt,        
	Hair,
    Crown,
    Necklace,
    Earrings,
    Gloves,
    Handchain,
    Stockings,
	Shoes,
	Stick,
	Suit,
	Package,
	Scarf,
	Skin,
    Hat,
    Glasses,

    //化妆
    cheek,        //腮红
    eyeshadow,    //眼影   
    eyeliner,     //眼线  
    eyelash,      //睫毛
    eyebrow,      //眉毛 
    lipstick,     //口红
    lip_gloss,    //唇彩 
    eyecolor,     //瞳色
    painting,     //颜料
    ball_pen,     //球笔
	//化妆Spa 
	cleanser,     //洗面奶
	nosestrip,    //鼻贴
	pimple,       //针头
	mask,         //面膜
	steam,        //蒸汽
	pouch,        //眼袋 
	concealer,    //遮瑕
	perfume,      //香水
	Tops, 
	Pants,
	Wings,
	Accessories,
	Vmask,

	Fur,
	Towel,
	Bottom,
	Coverups,
	Swimwear,
	Bracelet,
	Jewelry,
	Bouquet,
	Veil,
	VeilGloves,
	Ring,
	BridemaidsDress,
	BridemaidsHair,
	
	RoleEye,
	RoleFace,
	RoleMouth,
	RoleNose,
	RoleChain,
}

[Serializable]
public enum GameRestaurantItemId
{
    None    = 0,
    Hamburg = 1,
    Cake    = 2,
    Salad   = 3,
    Juice   = 4,
    coffee  = 5,
}

[Serializable]
[Flags]
public enum GameSceneInteractTriggerType
{
    /// <summary>
    /// Each trigger takes its own bit, so All equals 3 and a test such as (value &amp; InArea) != 0
    /// checks one condition independently of the other.
    /// </summary>
    None            = 0,
    InArea          = 1 << 0,
    ReachLocation   = 1 << 1,

    All = InArea | ReachLocation
}

[Serializable]
public enum GameClinicItemId
{
    None        = 0,
    Injector    = 1,
    Termomete   = 2,
    Stethoscope = 3,
    Pill        = 4,
    Spray       = 5,
    Corron      = 6,
    IceBag      = 7,
    Perspective     = 8,
}

public enum GameButtonID{
    /// <summary>
    /// IDs sit in numeric bands with gaps, for example 2 to 12 unnamed, so a new button can take
    /// any unused number without renumbering existing ones.
    /// </summary>
    None    = 0,
    Scene_Back       = 1,
    GoStore          = 13,//跳转去Store
    Photo_PickImageByAlbum = 20,
    Photo_ChangeCamera     = 21,
    Photo_SwitchToCamera   = 22,
    Photo_SwitchToImageBg  = 23,
    Photo_ParticleEffect   = 24,
    Photo_ScreenShot       = 25,
    Photo_SavePhoto        = 26,
    TShow_Pause            = 30,
    TShow_Pause_Continue   = 31,
    TShow_Pause_Map        = 32,
    TShow_Finish_OK        = 33,
    TShow_Turital_OK       = 34,
    CoverShoot_SavePhoto   = 40,  //封面写真保存
    Training_Rotate        = 50,  //练习选重心
    Training_Jumping       = 51,  //练习选跳跃
    Training_Close         = 52,  //练习界面关闭按钮
    Training_ChooseHat     = 53,  //练习界面头部--区分帽子选中
    Training_ChooseHat_Hat01 = 54,//练习界面头部--区分帽子选中
    Training_ChooseHat_Hat02 = 55,//练习界面头部--区分帽子选中
    Training_ChooseHat_Hat03 = 56,//练习界面头部--区分帽子选中
    Training_ChooseHat_Hat04 = 57,//练习界面头部--区分帽子选中

    RankPlayerClick       = 101, //Player
    RankPlayerClickName   = 102, //Player状态名

    Popup_Close            = 121,

    Store_Restore            = 501,
    Store_Gostore            = 502,
    Store_God            = 503, 
    Store_Reset            = 504, 
    Store_Ministore            = 505,
}

[Serializable]
public enum GameProductId
{
    /// <summary>
    /// GameProductId and GameStoreProductId are separate enums whose numbers overlap: 4 means NoAds
    /// here but SceneLimitation_Home there, so an int must be cast to the matching enum.
    /// </summary>
    FullVersion     = 0,
    Spa             = 1,
    Photo           = 2,
    AllItems        = 3,
    NoAds           = 4,
    Clinic          = 5,
    DanceMoves      = 6,   //舞步包
	DanceTime       = 7,   //舞时包
	UltimateDance   = 8,   //舞蹈大师
}

[Serializable]
public enum GameStoreProductId
{
    Unlock_All          = 0,
    SceneLimitation_Spa = 1,
    SceneLimitation_Photo = 2,
    SceneLimitation_Dance = 3,
    SceneLimitation_Home = 4,
    Dresses             = 5,
    RemoveAds           = 6,
    Invitations         = 7,
    Jewelry_Hair        = 8,
    Veils_Gloves_Shoes  = 9,
    Hidden_Cinderella   = 10,
    Hidden_PrincessBell = 11,
}

[Serializable]
[Flags]
public enum GameMusicStatusFlags
{
    /// <summary>
    /// Each status is a separate bit, so several can be held at once: the first and third flags
    /// together give 5, and all four give 15.
    /// </summary>
    None                        = 0,
    LocalLibraryAuthorization   = 1 << 0,
    AppleMusicAuthorization     = 1 << 1,
    AppleMusicSubscription      = 1 << 2,
    AppleMusicCountryCode       = 1 << 3
}

[Serializable]
public enum GameRedCarpetFlowClipType
{
    None = 0,
    RedCarpet_CarEnter = 1,
    RedCarpet_OpenDoor = 2,
    RedCarpet_GotoffCar = 3,
	RedCarpet_CloseDoor = 4,
	RedCarpet_ShowPose = 5,
    WallSignIn = 6,
    WallSigning = 7,
}

//感叹号类型
[Serializable]
public enum GameRedCarpetExclamationType
{
    None = 0,
    TakePhotos = 1,
    FanSigns = 2,
    WallSigns = 3,
	GoToMiniScene = 4
}

[Serializable]
public enum GameTtaiContentType{
    None = 0,
    Scene= 1,
}

/// <summary>
/// Each value is a layer index used as a shift amount in GameLayerMask, so it must stay between 0
/// and 31 to produce a valid int bit.
/// </summary>
[Serializable]
public enum GameLayer
{
    // Layers 0-7 are fixed and can never be changed.
    Default         = 0,
    TransparentFX   = 1,
    Ignore_Raycast  = 2,
    Water           = 4,
    UI              = 8,

    // Layers 8-31 are editable.
    Screen          = 9,
    Dress_Effect    = 10,
    Transition      = 11,
    Environment     = 12,
    SceneContent    = 13,
    InteractArea    = 14
}

[Serializable]
[Flags]
public enum GameLayerMask
{
    /// <summary>
    /// Environment is 1 &lt;&lt; 12 = 4096 and Scene is 4096 | 8192 = 12288, so Scene contains the
    /// Environment bit and Scene.HasFlag(Environment) is true.
    /// </summary>
    None         = 0,
    Environment  = 1 << (int)GameLayer.Environment,
    Scene        = 1 << (int)GameLayer.Environment | 1 << (int)GameLayer.SceneContent
}

[Serializable]
public enum GestureResetMode
{
    Default,
    NextFrame,
    EndOfTouchSequence
}

public enum FingerHoverPhase
{
    None,   
    Enter,
    Exit,
}

public enum FingerMotionPhase
{  
    None, 
    Started,
    Updated,
    Ended
}

public enum TwistMethod
{
    Standard,
    Pivot
}

[Serializable]
public enum PhotoBgType
{
    ImageBg = 0,
    RealBg_FrontCamera = 1,
    RealBg_BackCamera = 2
}

/// <summary>
/// Each Sign_NN carries the value NN, from 1 to 10.
/// </summary>
[Serializable]
public enum PointCloudType
{
    None = 0,
    Sign_01 = 1,
    Sign_02 = 2,
    Sign_03 = 3,
    Sign_04 = 4,
    Sign_05 = 5,
    Sign_06 = 6,
    Sign_07 = 7,
    Sign_08 = 8,
    Sign_09 = 9,
    Sign_10 = 10,
}

public enum EnteySceneClickType
{
    From_Other = 0,                 //非主动点击
    From_Thought_Bubble_Click = 1,
    From_Invite_Click = 2,
    From_Activity_Select_Click = 3, //主动点击
    From_Done_Click = 4,            //主动点击
    From_Phone_Click = 5,           //主动点击
    From_Map_Click  =6
};

public enum LockGameObjectType
{
    ThreeDim = 0,
    UI = 1,
}

public enum MakeupLayerId
{
    /// <summary>
    /// Layer ids repeat: LipGloss and LipStick share 1, and Cheek and Painting share 2, so each
    /// pair compares equal, cannot be told apart after conversion, and ToString on such a value may
    /// return either name.
    /// </summary>
    LayerId_LipGloss = 1,
    LayerId_Cheek = 2,
    LayerId_EyeShadow = 3,
    LayerId_LipStick = 1,
    LayerId_EyeLine = 4,
    LayerId_EyeBrow = 5,
    LayerId_FacePainting = 6,
    LayerId_Foundation = 0,
    LayerId_Eyelash = 7,
    LayerId_Painting = 2,
}

public enum MakeupStepType
{
    None = 0,
    LipGloss = 1,
    Cheek = 2,
    EyeShadow = 3,
    LipStick = 4,
    EyeLine = 5,
    EyeBrow = 6,
    FacePainting = 7,
    Foundation = 8,
    Eyelash = 9,
    painting = 10,
    /// <summary>
    /// Every entry from here to Perfume reuses an earlier number (Cleanser 7 equals FacePainting,
    /// Mask 3 equals EyeShadow, Pimple 1 equals LipGloss), so a spa step and a makeup step with the
    /// same value are the same enum value; only PimpleSwab and Nozzle, at 101 and 100, are
    /// distinct.
    /// </summary>
    Cleanser = 7,
    Mask = 3,
    Pimple = 1,
    Nosestrip = 2,
    Steam = 4,
    Pouch = 5,
    Concealer = 6,
    Perfume = 8,
    PimpleSwab = 101,
    Nozzle = 100,
}

public enum MoveType
{
    Up = 0,
    Down = 1,
}

public enum MyStatusType
{
    Rank = 0,
    Video = 1,
    StarNotEnough = 2,
}

public enum mDragMoveType
{
    None = 0,
    Left = 1,
    Right = 2,
}
