/*
 * Enumerations shared by the dress-up code: asset tiers, asset categories, kinds of asset file,
 * characters, colors and face-design steps. AssetCategoryType groups its members by setting
 * explicit starting values. Any member without its own value counts up by one from the member
 * before it.
 */
using UnityEngine;

public enum AssetBasicType{
	Basic = 0,
	Normal,
}
public enum AssetCategoryType{//对应Resources中的文件夹名称
	None = 0,
	/// <summary>
	/// The members after Basic_Body count up by one, so Basic_Leg is 9.
	/// </summary>
	Basic_Body = 1,
	Basic_Head ,
	Basic_Eye ,
	Basic_Brow,
	Basic_Eyelash,
	Basic_EyeShadow,
	Basic_Arm,
	Basic_Hand,
	Basic_Leg,

	//DressUp
	Dressup_Pompoms = 90, //配饰		
	Dressup_WristBand = 91,
	Dressup_Suits = 92,
	Dressup_Hairdeco = 109,
	Dressup_Dress = 110,
	Dressup_Hair = 111,
	Dressup_Skirts = 112,
	Dressup_Shoes = 113, //鞋类
	Dressup_Tights = 114,
	Dressup_Leotards = 115,
	Dressup_Earrings = 116, //配饰
	Dressup_Glasses = 117,
	Dressup_Necklace = 118,
	Dressup_Gloves = 119,
	Dressup_Tutus = 120,
	Dressup_Jacket = 121,
	Dressup_Top = 122,
	Dressup_Bottom = 123,
	Dressup_Socks = 124, //袜子

	Dressup_LeftHand = 125,//左手
	Dressup_RightHand = 126,
	Dressup_Arm = 127,
	Dressup_Leg = 128,

	Dressup_Headset = 129,//头戴

	//Boy
	Boy_Bottom = 130,
	/// <summary>
	/// These count on from Boy_Bottom's 130, so Boy_Jackets is 131 and Boy_Headdress is 137.
	/// </summary>
	Boy_Jackets,
	Boy_Top,
	Boy_Hair,
	Boy_Shoes,
	Boy_Accessories,
	Boy_Earring,
	Boy_Headdress,
	
	//Haute
	Haute_Gloves = 139,

	//Mall
	Mall_Dress = 150,
	/// <summary>
	/// These count on from Mall_Dress at 150, so Mall_Gloves is 159.
	/// </summary>
	Mall_Hair ,
	Mall_Bottoms,
	Mall_Shoes,
	Mall_Socks,
	Mall_Tops,
	Mall_Earring,
	Mall_Glasses,
	Mall_Necklace,
	Mall_Gloves,
	//化妆
	Makeup_Eyebrow = 210,
	/// <summary>
	/// These count on from 210, so Makeup_Painting is 218.
	/// </summary>
	Makeup_Eyecolor,
	Makeup_Eyelash,
	Makeup_Eyeline,	
	Makeup_EyeShadow,
	Makeup_Lipstick,
	Makeup_Lipgloss,
	Makeup_Cheek,
	Makeup_Painting,
	//照相
	Photo_BgTxture =310,
	Photo_AlbumImage,
	//SPA
	Spa_Cleanser = 410,
	/// <summary>
	/// Spa_Mask through Spa_Concealer count up from Spa_Cleanser's 410, ending at 416; the last
	/// three are set by hand to 419, 417 and 418.
	/// </summary>
	Spa_Mask,
	Spa_Pimple,
	Spa_Nosestrip,//去黑头
	Spa_Steam,//蒸脸
	Spa_Pouch,//眼袋
	Spa_Concealer,//遮瑕膏
	Spa_Perfume = 419,//花露水
	Spa_Towel = 417, //毛巾
	Spa_PimpleSwab = 418,//祛痘棉棒
	//诊所
	Clinic_Hospitalgown = 430,
	//HairSalon
	HairSalon_HeadDress = 509,
	HairSalon_Hair = 510,
	//Training Center
	Tranining_Helmet = 511,
	//Crew
	Crew_Cloth = 520,
	Crew_Hair = 521,
	Crew_Shoes = 522,
	//Nail
	Nail_Nail_1= 530,
	Nail_Nail_2= 531,
	Nail_Nail_3= 532,
	Nail_Nail_4= 533,
	Nail_Nail_5= 534,
	Nail_Ring= 535,
	Nail_Shape= 536,
	Nail_Polish = 537,
	Nail_Pattern = 538,
	Nail_Accessories = 539,
}

public enum DressAssetType{
	Icon = 0 ,
	Model  ,
	Material  ,
}


public enum DressPersonType{
	/// <summary>
	/// none is 0, so a default-initialised field names no character.
	/// </summary>
	none = 0,
	tallenor ,
	boy ,
	student_1 ,
	student_2 ,
	student_3,
	student_4,
}

public enum AssetColorType {
	None = 0,
	Default,
	Color_Red , // = 2,
	
	Color_Powder , // = 3,
	Color_Purple  ,// = 4,
	Color_Navy  ,// = 5,
	Color_Blue , // = 6,
	Color_Young ,// = 7,
	Color_Green  ,// = 8,
	Color_Yellow  ,// = 9,
	Color_Naturals ,// = 10,
	Color_Orange  ,// = 11,
	Color_LightBrown  ,// = 12,
	Color_Mauve ,// = 13,
	Color_Cyan  ,// = 14,
	Color_Lime ,// = 15,
	Color_Brown , // = 16,
}

public enum DesignFaceStep{
	Face = 0,
	Eye,
	Nose,
	Mouth,
	Skin,
	SkinOther,
	Eyecolor,
	Eyebrow,
	Fat,
}
