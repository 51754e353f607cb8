// Lines of "category scene id..."; "id*" is locked until bought, "id*^n" by rank level n.
public static class TallenorAssetsTable
{
    /// <summary>
    /// Words are separated by spaces or tabs, and the literal opens and closes with empty lines
    /// that the parser skips. The second word is kept as the holder's scene, and None marks the
    /// base and boy parts. A category spread over several lines forms one list: the nine
    /// HairSalon_Hair lines give 63 assets indexed 0 to 62. In "top_012_1*^2" the rank level is 2
    /// and the asset is also marked locked. Every category word must be an AssetCategoryType name,
    /// or parsing throws.
    /// </summary>
    public const string Items = @"
Basic_Body None body_001 body_002
Basic_Head None head_001
Basic_Eyelash None eyelash_001 eyelash_002
Dressup_Dress None intro_dress_1 intro_dress_2
Boy_Top None boy_top_001_1 boy_top_002_1 boy_top_003_1
Boy_Bottom None boy_bottom_001_1
Boy_Shoes None boy_shoes_001_1
Boy_Hair None boy_hair_001_1 boy_hair_002_1 boy_hair_003_1
Makeup_Eyecolor Home eyecolor_001_1 eyecolor_002_1 eyecolor_003_1 eyecolor_004_1 eyecolor_005_1 eyecolor_006_1*
Makeup_Eyebrow Home eyebrow_001_1 eyebrow_002_1 eyebrow_003_1 eyebrow_004_1 eyebrow_005_1 eyebrow_006_1*
HairSalon_Hair HairSalon hair_001_1 hair_001_2 hair_001_3 hair_001_4 hair_001_5 hair_001_6 hair_001_7
HairSalon_Hair HairSalon hair_002_1 hair_002_2 hair_002_3 hair_002_4 hair_002_5 hair_002_6 hair_002_7
HairSalon_Hair HairSalon hair_003_1 hair_003_2 hair_003_3 hair_003_4 hair_003_5 hair_003_6 hair_003_7
HairSalon_Hair HairSalon hair_004_1 hair_004_2 hair_004_3 hair_004_4 hair_004_5 hair_004_6 hair_004_7
HairSalon_Hair HairSalon hair_005_1 hair_005_2 hair_005_3 hair_005_4 hair_005_5 hair_005_6 hair_005_7
HairSalon_Hair HairSalon hair_006_1 hair_006_2 hair_006_3 hair_006_4 hair_006_5 hair_006_6 hair_006_7
HairSalon_Hair HairSalon hair_007_1 hair_007_2 hair_007_3 hair_007_4 hair_007_5 hair_007_6 hair_007_7
HairSalon_Hair HairSalon hair_008_1 hair_008_2 hair_008_3 hair_008_4 hair_008_5 hair_008_6 hair_008_7
HairSalon_Hair HairSalon hair_009_1 hair_009_2 hair_009_3 hair_009_4 hair_009_5 hair_009_6 hair_009_7
HairSalon_HeadDress HairSalon headdress_001_1 headdress_002_1 headdress_003_1 headdress_004_1 headdress_005_1 headdress_006_1
Dressup_Top Dress top_001_1 top_002_1 top_003_1 top_004_1 top_005_1 top_006_1 top_007_1 top_008_1
Dressup_Top Dress top_009_1 top_010_1* top_011_1* top_012_1*^2 top_013_1
Dressup_Skirts Dress skirts_001_1 skirts_002_1 skirts_003_1 skirts_004_1 skirts_005_1 skirts_006_1
Dressup_Skirts Dress skirts_007_1 skirts_008_1 skirts_009_1 skirts_010_1* skirts_011_1*
Dressup_Skirts Dress skirts_012_1*^2 skirts_013_1
Dressup_Suits Dress suits_001_1 suits_002_1 suits_003_1 suits_004_1 suits_005_1 suits_006_1
Dressup_Suits Dress suits_007_1 suits_008_1 suits_009_1 suits_010_1* suits_011_1* suits_012_1*^2
Dressup_Suits Dress suits_013_1
Dressup_Leotards Dress leotards_001_1 leotards_002_1 leotards_003_1 leotards_004_1*
Dressup_Tutus Dress tutus_001_1 tutus_002_1 tutus_003_1 tutus_004_1*
Dressup_Shoes Dress shoes_001_1 shoes_002_1 shoes_003_1 shoes_004_1 shoes_005_1 shoes_006_1*
Dressup_Socks Dress socks_001_1 socks_002_1 socks_003_1 socks_004_1*
Dressup_Pompoms Dress pom_poms_001_1 pom_poms_002_1 pom_poms_003_1 pom_poms_004_1*
Dressup_WristBand Dress wristband_001_1 wristband_002_1 wristband_003_1 wristband_004_1*
Dressup_Hairdeco Dress hairdeco_001_1 hairdeco_002_1 hairdeco_003_1 hairdeco_004_1*
Dressup_Glasses Dress glasses_001_1 glasses_002_1 glasses_003_1 glasses_004_1*
Makeup_Eyelash MakeUp eyelash_001_1 eyelash_002_1 eyelash_003_1 eyelash_004_1 eyelash_005_1*
Makeup_Eyeline MakeUp eyeline_001_1 eyeline_002_1 eyeline_003_1 eyeline_004_1 eyeline_005_1*
Makeup_EyeShadow MakeUp eyeshadow_001_1 eyeshadow_002_1 eyeshadow_003_1 eyeshadow_004_1 eyeshadow_005_1*
Makeup_Lipstick MakeUp lipstick_001_1 lipstick_002_1 lipstick_003_1 lipstick_004_1 lipstick_005_1*
Makeup_Lipgloss MakeUp lipgloss_001_1 lipgloss_002_1 lipgloss_003_1 lipgloss_004_1 lipgloss_005_1*
Makeup_Cheek MakeUp cheek_001_1 cheek_002_1 cheek_003_1 cheek_004_1 cheek_005_1*
Makeup_Painting MakeUp painting_001_1 painting_002_1 painting_003_1 painting_004_1 painting_005_1*
Photo_BgTxture Photo photo_bg_001 photo_bg_002 photo_bg_003
";
}
