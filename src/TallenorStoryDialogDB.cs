// The story's speakers, each a new dialog model.
public static class TallenorStoryDialogDB
{
    public static TallenorStoryDialogDataModel CaptainData(StoryPerfabType pType, params string[] pTexts)
    {
        return Speaker("Captain" + pType, "Kim", pTexts);
    }

    public static TallenorStoryDialogDataModel MeanData(StoryPerfabType pType, params string[] pTexts)
    {
        return Speaker("Mean" + pType, "Harper", pTexts);
    }

    public static TallenorStoryDialogDataModel JudgeData(StoryPerfabType pType, params string[] pTexts)
    {
        return Speaker("Judge" + pType, "Judge", pTexts);
    }

    public static TallenorStoryDialogDataModel BasketballCaptainData(StoryPerfabType pType, params string[] pTexts)
    {
        return Speaker("BasketballCaptain" + pType, "Liam", pTexts);
    }

    // The player; callers give the name.
    public static TallenorStoryDialogDataModel CharacterData(StoryPerfabType pType, params string[] pTexts)
    {
        return Speaker("Character" + pType, string.Empty, pTexts);
    }

    public static TallenorStoryDialogDataModel KissData(params string[] pTexts)
    {
        return Speaker("Kiss", string.Empty, pTexts);
    }

    public static TallenorStoryDialogDataModel GeneralLeft(string pName, params string[] pTexts)
    {
        return Speaker("GeneralLeft", pName, pTexts);
    }

    public static TallenorStoryDialogDataModel GeneralRight(string pName, params string[] pTexts)
    {
        return Speaker("GeneralRight", pName, pTexts);
    }

    public static TallenorStoryDialogDataModel GeneralBottom(string pName, params string[] pTexts)
    {
        return Speaker("GeneralBottom", pName, pTexts);
    }

    private static TallenorStoryDialogDataModel Speaker(string pPrefab, string pName, string[] pTexts)
    {
        TallenorStoryDialogDataModel tData = new TallenorStoryDialogDataModel();
        tData.ItemPerfabPath = "UIPrefabs/StoryDialog/" + pPrefab;
        tData.name = pName;
        tData.contentTexts = pTexts;
        return tData;
    }
}
