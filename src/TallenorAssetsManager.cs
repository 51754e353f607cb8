/*
 * Parses the static asset table once, on the first read of instance, into an id map and a
 * per-category list. Every other method only looks up these two maps. Each table line gives a
 * category, a scene and one or more asset words. A category repeated on several lines keeps
 * extending one list, so indices run on across lines. Lookups return null for a null id, an
 * unknown id or an absent category.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// Serves TallenorAssetsTable by id and category; paths are "Category/Icons|Materials|Models/id".
public class TallenorAssetsManager
{
    private static TallenorAssetsManager mInstance;
    public static TallenorAssetsManager instance
    {
        // Built on the first access; later reads return that same object.
        get { return mInstance ?? (mInstance = new TallenorAssetsManager()); }
    }

    /// <summary>
    /// True once the table has produced at least one asset.
    /// </summary>
    public bool GlobalConfigInit { get { return mHolders.Count > 0; } }

    private readonly Dictionary<string, TallenorAssetsHolder> mHolders = new Dictionary<string, TallenorAssetsHolder>();
    private readonly Dictionary<AssetCategoryType, TallenorDressCategoryConfigHolder> mCategories = new Dictionary<AssetCategoryType, TallenorDressCategoryConfigHolder>();

    public TallenorAssetsManager()
    {
        foreach (string tLine in TallenorAssetsTable.Items.Split('\n'))
        {
            // Splitting on space, tab and carriage return accepts either line ending. Lines with
            // fewer than three words, such as the empty first and last lines of the table, are
            // skipped.
            string[] tWords = tLine.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            if (tWords.Length < 3)
            {
                continue;
            }
            // Enum.Parse throws on a name that is not in AssetCategoryType, so every category word
            // in the table must exist there.
            AssetCategoryType tType = (AssetCategoryType)Enum.Parse(typeof(AssetCategoryType), tWords[0]);
            TallenorDressCategoryConfigHolder tCategory = GetTargetCategoryHolder(tType);
            if (tCategory == null)
            {
                tCategory = new TallenorDressCategoryConfigHolder();
                tCategory.categoryType = tType;
                mCategories[tType] = tCategory;
            }
            for (int i = 2; i < tWords.Length; i++)
            {
                // The index is the list length before the add. For example, top_009_1, the first
                // word of the second Dressup_Top line, gets 8 after the eight assets of the first
                // line.
                TallenorAssetsHolder tHolder = NewHolder(tType, tWords[1], tCategory.assetsHolderList.Count, tWords[i]);
                tCategory.assetsHolderList.Add(tHolder);
                // A repeated id replaces the earlier entry in this map, while both stay in their
                // category lists.
                mHolders[tHolder.id] = tHolder;
            }
        }
    }

    public TallenorAssetsHolder GetTallenorAssetsHolderById(string pId)
    {
        TallenorAssetsHolder tHolder = null;
        if (pId != null)
        {
            mHolders.TryGetValue(pId, out tHolder);
        }
        return tHolder;
    }

    // The category's first asset, or null.
    public TallenorAssetsHolder GetTallenorAssetsHolderByType(AssetCategoryType pType)
    {
        TallenorDressCategoryConfigHolder tCategory = GetTargetCategoryHolder(pType);
        return tCategory == null ? null : tCategory.assetsHolderList.FirstOrDefault();
    }

    public TallenorDressCategoryConfigHolder GetTargetCategoryHolder(AssetCategoryType pType)
    {
        TallenorDressCategoryConfigHolder tCategory = null;
        mCategories.TryGetValue(pType, out tCategory);
        return tCategory;
    }

    // pWord is the id, then "*" when locked until bought, and "^n" when that lock is a rank level.
    private static TallenorAssetsHolder NewHolder(AssetCategoryType pType, string pScene, int pIndex, string pWord)
    {
        TallenorAssetsHolder tHolder = new TallenorAssetsHolder();
        // '^' is cut off first. For "top_012_1*^2" the rank is 2, and the remaining "top_012_1*"
        // then sets the lock and gives the id top_012_1. A '^' at position 0 is not read as a
        // rank, and int.Parse throws on a non-number after it.
        int tRank = pWord.IndexOf('^');
        tHolder.useRankLock = tRank > 0;
        if (tHolder.useRankLock)
        {
            tHolder.rankLevel = int.Parse(pWord.Substring(tRank + 1));
            pWord = pWord.Substring(0, tRank);
        }
        tHolder.isLock = pWord.EndsWith("*");
        tHolder.id = pWord.TrimEnd('*');
        tHolder.categoryType = pType;
        tHolder.scene = pScene;
        tHolder.index = pIndex;

        string tFolder = pType + "/";
        // Each asset gets two icon paths, the id and the id plus "_1", e.g.
        // Makeup_Lipstick/Icons/lipstick_001_1 and Makeup_Lipstick/Icons/lipstick_001_1_1.
        tHolder.imageHolderList.Add(new TallenorImageHolder { imagePath = tFolder + "Icons/" + tHolder.id });
        tHolder.imageHolderList.Add(new TallenorImageHolder { imagePath = tFolder + "Icons/" + tHolder.id + "_1" });
        TallenorMaterialHolder tMaterial = new TallenorMaterialHolder { materialPath = tFolder + "Materials/" + tHolder.id };
        // Makeup categories get only a material, Photo categories get neither a material nor a
        // model, and every other category gets a model carrying a material with the same id.
        if (pType.ToString().StartsWith("Makeup_"))
        {
            tHolder.materialHolderList.Add(tMaterial);
        }
        else if (!pType.ToString().StartsWith("Photo_"))
        {
            TallenorModelHolder tModel = new TallenorModelHolder { fbxPath = tFolder + "Models/" + tHolder.id };
            tModel.materialHolderList.Add(tMaterial);
            tHolder.modelHolderList.Add(tModel);
        }
        return tHolder;
    }
}
