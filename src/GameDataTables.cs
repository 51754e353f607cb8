using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The game's fixed tables.
public partial class GameData
{
    // Every character's design outfit, the one "taking off" falls back to.
    static readonly string[] designDress = { "head_001", "body_001", "eyecolor_001_1", "eyebrow_001_1", "eyelash_001", "top_001_1", "skirts_001_1", "shoes_001_1", "hair_001_1" };

    // Skin tones, light to dark; the crew skin bar uses 0, 2 and 5.
    static readonly Color[] skinColors = {
        new Color(1f, 0.89f, 0.8f), new Color(0.98f, 0.82f, 0.7f), new Color(0.91f, 0.72f, 0.58f),
        new Color(0.8f, 0.6f, 0.45f), new Color(0.62f, 0.44f, 0.3f), new Color(0.45f, 0.3f, 0.2f) };

    static readonly GuideInfo[] guideInfos = {
        new GuideInfo { needShowMask = true, guideDir = 1 },
        new GuideInfo { needShowMask = true, guideDir = 1 },
        new GuideInfo { needShowMask = true, guideDir = -1 } };

    static readonly AssetCategoryType[] spaCategoryOrder = {
        AssetCategoryType.Spa_Cleanser, AssetCategoryType.Spa_Mask, AssetCategoryType.Spa_Pimple,
        AssetCategoryType.Spa_Nosestrip, AssetCategoryType.Spa_Pouch, AssetCategoryType.Spa_Concealer };

    // Make-up framing: the face close-up the Home scene also uses.
    static readonly Vector3 makeupCameraPos = new Vector3(-0.08f, 1.125f, 0.6f);
    const float makeupCameraView = 30f;

    // Where tap rings appear in their panel.
    static readonly Vector2[] buttonPositions = {
        new Vector2(-300, 150), new Vector2(-150, -50), new Vector2(0, 150), new Vector2(150, -50),
        new Vector2(300, 150), new Vector2(-300, -150), new Vector2(0, -150), new Vector2(300, -150) };

    // Tap game by show count (1..11): ring time falls, spawns quicken, more double rings.
    public TapGameData[] tapGameLevelInfo = Enumerable.Range(0, 12).Select(i => new TapGameData(3f - 0.1f * i, 1.2f - 0.05f * i, 10 + 4 * i)).ToArray();

    // Hair salon guide hand places for the shampoo, shower and drier steps.
    public Vector3[] mGuidePosData = { new Vector3(-2f, 1f, 0f), new Vector3(-2f, 0f, 0f), new Vector3(-2f, -1f, 0f) };

    #region salon
    static readonly Color[] hairColors = {
        new Color(0.388f, 0.207f, 0.031f), new Color(0.1f, 0.08f, 0.07f), new Color(0.95f, 0.8f, 0.45f), new Color(0.7f, 0.15f, 0.1f),
        new Color(0.95f, 0.5f, 0.7f), new Color(0.3f, 0.5f, 0.9f), new Color(0.6f, 0.35f, 0.8f) };
    const int HairStyleCount = 9, HeadDressCount = 6;

    // Hair colours, styles and headdresses; the later ones are unlocked by an ad.
    static readonly List<SalonItemData> salonItems =
        Enumerable.Range(1, hairColors.Length).Select(i => new SalonItemData { type = SalonItemType.Color, colorIndex = i, color = hairColors[i - 1], iconName = "hair_color_" + i, Islock = i > 4, useRvLock = i > 4 })
        .Concat(Enumerable.Range(2, HairStyleCount - 1).Select(i => new SalonItemData { type = SalonItemType.HairType, modelName = "hair_" + i.ToString("000"), iconName = "girl_hair_" + i.ToString("000"), Islock = i > 5, useRvLock = i > 5 }))
        .Concat(Enumerable.Range(1, HeadDressCount).Select(i => new SalonItemData { type = SalonItemType.HeadDress, modelName = "headdress_" + i.ToString("000"), iconName = "headdress_" + i.ToString("000"), Islock = i > 3, useRvLock = i > 3, headdressPos = HeadDressPoses() }))
        .ToList();

    // Local position, euler angles and scale of a headdress on each hair style's head.
    static Dictionary<string, List<Vector3>> HeadDressPoses()
    {
        return Enumerable.Range(2, HairStyleCount - 1).ToDictionary(i => "hair_" + i.ToString("000"), i => new List<Vector3> { Vector3.zero, Vector3.zero, Vector3.one });
    }

    // Hair asset id of each style in light brown (colour 1).
    public Dictionary<HairType, Dictionary<AssetColorType, string>> HairTypeID = Enumerable.Range(0, HairStyleCount)
        .ToDictionary(i => (HairType)i, i => new Dictionary<AssetColorType, string> { { AssetColorType.Color_LightBrown, "hair_" + (i + 1).ToString("000") + "_1" } });
    #endregion

    #region crews
    const int CrewGroupCount = 11, CrewSize = 5;

    // A crew girl's face and skin, as the title's crew girls wear them; a boy doll has its own.
    static readonly string[] crewGirlBase = { "head_001", "body_002", "eyecolor_001_1", "eyebrow_001_1", "eyelash_002" };

    // Eleven crews of five; crews 3..9 start locked, the last (the default) is open.
    public List<List<CrewRoleData>> crewGroupsList = Enumerable.Range(0, CrewGroupCount).Select(g => Enumerable.Range(0, CrewSize).Select(r => new CrewRoleData
    {
        isGirl = r % 2 == 0,
        isLock = g > 2 && g < CrewGroupCount - 1,
        colorIndex = (g + r) % 3,
        fatIndex = (g + 2 * r) % 6,
        allCloths = r % 2 == 0
            ? crewGirlBase.Concat(new[] { "top_013_1", "skirts_013_1", "socks_001_1", "shoes_001_1", "hair_" + (2 + g % 4).ToString("000") + "_" + (1 + r), "pom_poms_002_1" }).ToList()
            : new List<string> { "boy_top_" + (1 + g % 3).ToString("000") + "_1", "boy_bottom_001_1", "boy_shoes_001_1", "boy_hair_" + (1 + g % 3).ToString("000") + "_1" },
    }).ToList()).ToList();
    #endregion

    #region dance
    public const int DanceSlotCount = 8;
    const int DanceMoveCount = 14, DanceTypeASize = 7;
    // How near (canvas units) a dropped move must be to a slot to land in it.
    const float DanceSlotReach = 120f;

    // Moves 0..6 dance in formation A, 7..13 in formation B; each dancer plays the move's clip.
    public Dictionary<int, DanceStepData> danceAnimData_TypeA = DanceMoves(true).ToDictionary(i => i, DanceMoveData);
    public Dictionary<int, DanceStepData> danceAnimData_TypeB = DanceMoves(false).ToDictionary(i => i, DanceMoveData);
    public Dictionary<int, float> danceAnimTime_TypeA = DanceMoves(true).ToDictionary(i => i, i => 6f);
    public Dictionary<int, float> danceAnimTime_TypeB = DanceMoves(false).ToDictionary(i => i, i => 6f);
    public Dictionary<int, string> camraAnimName_TypeA = DanceMoves(true).ToDictionary(i => i, i => "camera_" + (i + 1).ToString("00"));
    public Dictionary<int, string> camraAnimName_TypeB = DanceMoves(false).ToDictionary(i => i, i => "camera_" + (i + 1).ToString("00"));
    // Move index to the animator's Blend value.
    public Dictionary<int, int> danceAnimIndexDic = Enumerable.Range(0, DanceMoveCount).ToDictionary(i => i, i => i);
    // Seconds into a move before the crowd cheers.
    public float[] danceEffectAudioTime = Enumerable.Repeat(2f, DanceMoveCount).ToArray();
    // Formation changes and the final bow, one clip a dancer.
    public string[] danceAnimName_TypeA_B = Enumerable.Repeat("a_b", 6).ToArray();
    public string[] danceAnimName_TypeB_A = Enumerable.Repeat("b_a", 6).ToArray();
    public string[] danceAnimName_Win = Enumerable.Repeat("win", 6).ToArray();

    static IEnumerable<int> DanceMoves(bool pTypeA)
    {
        return pTypeA ? Enumerable.Range(0, DanceTypeASize) : Enumerable.Range(DanceTypeASize, DanceMoveCount - DanceTypeASize);
    }

    static DanceStepData DanceMoveData(int pMove)
    {
        string clip = "dance_" + (pMove + 1).ToString("000");
        return new DanceStepData { posData_1 = { clip }, posData_2 = { clip }, posData_3 = { clip }, posData_4 = { clip }, posData_5 = { clip }, posData_6 = { clip } };
    }

    // Show effects by level: lights, characters and crowd, particles.
    static readonly string[][] effectLevels = {
        new[] { "Light_Effect_1", "Light_Effect_2", "Light_Effect_3" },
        new[] { "Character_Effect_1", "Character_Effect_2", "Character_Effect_3", "Viewer_Effect_1", "Viewer_Effect_2" },
        new[] { "Particle_firework_01", "Particle_fire_01", "Particle_star_01" } };
    static readonly int[][] effectPackLevels = { new[] { 1, 2 }, new[] { 0, 2 }, new[] { 0, 1 }, new[] { 0, 1, 2 } };
    #endregion

    #region rank
    static readonly string[] rivalFirstNames = {
        "Ava", "Amy", "Zoe", "Lily", "Emma", "Chloe", "Ruby", "Ella", "Nora", "Ivy", "Luna", "Maya", "Aria", "Leah", "Sara", "Kate", "Jade",
        "Rosa", "Nina", "Tara", "Gina", "Lucy", "Anna", "Bea", "Cleo", "Dana", "Elsa", "Faye", "Hana", "Iris", "Jill", "Kira", "Lena" };

    // 99 rivals, weakest first.
    public string[] GetRankPlayerNames = Enumerable.Range(0, 99).Select(i => rivalFirstNames[i % 33] + " " + "ABC"[i / 33] + ".").ToArray();
    public int[] GetRankShowsNum = { 1, 2, 3, 4, 5, 6, 8, 10, 12, 15 };
    public int[] GetRankFansLevelsNum = { 100, 150, 200, 300, 400, 500, 650, 800, 1000, 1200 };
    #endregion

    // Dress-up tabs, one a clothing category, all framed from the far camera spot.
    public List<TallenorUICategoryData> SceneUIBigCategoryGroup = new[] {
        AssetCategoryType.Dressup_Leotards, AssetCategoryType.Dressup_Top, AssetCategoryType.Dressup_Skirts, AssetCategoryType.Dressup_Tutus,
        AssetCategoryType.Dressup_Socks, AssetCategoryType.Dressup_Shoes, AssetCategoryType.Dressup_Pompoms, AssetCategoryType.Dressup_WristBand
    }.Select(type => new TallenorUICategoryData
    {
        categoryName = type.ToString(),
        categoryPrefabName = "Dressup_Category_Button",
        itemPrefabName = "Dressup_Item",
        assetCategoryTypes = new[] { type },
        targetSceneId = GameSceneID.Dress,
        cameraPos = new Vector3(-1.5f, 10.9f, 23.9f),
        itemGrideCellVec = new Vector2(150f, 150f),
        itemGrideSpace = new Vector2(20f, 20f),
    }).ToList();
}
