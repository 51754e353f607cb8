/*
 * Dresses a character's skinned meshes, found by name among its child renderers. SetMakeupData
 * looks up an asset holder by id and loads its first material. It chooses the head or eyeshadow
 * renderer by the holder's makeup category and appends a copy of a makeup template that carries
 * the loaded texture. The SetSkinColor overloads store a colour, given directly or by gameData
 * index, and tint every renderer found by the "body" and "head" lookups. The parameterless
 * overload reapplies the stored colour.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using TabTale;


public class GameCrewRoleController : GameView
{
    #region LifeCycle
    protected override void OnRegister()
    {
        base.OnRegister();
    }

    protected override void OnUnRegister()
    {
        base.OnUnRegister();
    }
    #endregion

    #region Inject
    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public TallenorAssetsManager tallenorAssetsManager { get; set; }

    /// <summary>
    /// Starts white; kept so the parameterless SetSkinColor can reapply the last colour given.
    /// </summary>
    private Color skinColor = Color.white;
    #endregion

    public void SetMakeupData(string pId)
    {
        if (string.IsNullOrEmpty(pId))
        {
            return;
        }

        TallenorAssetsHolder tTallenorAssetsHolder = tallenorAssetsManager.GetTallenorAssetsHolderById(pId);
        // Only the first material holder is used, and a holder with no list or an empty list is
        // ignored.
        if (tTallenorAssetsHolder.materialHolderList == null || tTallenorAssetsHolder.materialHolderList.Count < 1)
        {
            return;
        }


        Material tCurDressMaterial = Resources.Load<Material>(tTallenorAssetsHolder.materialHolderList[0].materialPath);
        if (tCurDressMaterial == null)
        {
            return;
        }


        string tFindTargetRenderName = string.Empty;
        // Lipstick, lipgloss, cheek and painting go on the "_head_" renderer, and eyeline and
        // eyeshadow on "_eyeshadow_". Any other category leaves the name empty and returns below.
        switch (tTallenorAssetsHolder.categoryType)
        {
            case AssetCategoryType.Makeup_Lipstick:
            case AssetCategoryType.Makeup_Lipgloss:
            case AssetCategoryType.Makeup_Cheek:
            case AssetCategoryType.Makeup_Painting:
                tFindTargetRenderName = "_head_";
                break;
            case AssetCategoryType.Makeup_Eyeline:
            case AssetCategoryType.Makeup_EyeShadow:
                tFindTargetRenderName = "_eyeshadow_";
                break;
        }

        if (string.IsNullOrEmpty(tFindTargetRenderName))
        {
            return;
        }

        SkinnedMeshRenderer tMakeupTargetRender = GetTargetRenderByName(tFindTargetRenderName);
        if (tMakeupTargetRender == null)
        {
            return;
        }


        // The template is instantiated so the shared asset is never changed; only the loaded
        // material's main texture is carried over.
        Material tUseMaterial = Resources.Load("Show/MakeupMat", typeof(Material)) as Material;
        Material tMakeupMat = GameObject.Instantiate<Material>(tUseMaterial);
        tMakeupMat.mainTexture = tCurDressMaterial.mainTexture;
        System.Collections.Generic.List<Material> tDressMaterialList = new System.Collections.Generic.List<Material>();
        for (int i = 0; i < tMakeupTargetRender.materials.Length; i++)
        {
            tDressMaterialList.Add(tMakeupTargetRender.materials[i]);
        }
        // Each successful call appends one more material slot, so applying the same id twice
        // stacks two layers. Unity draws extra materials over the mesh's last submesh.
        tDressMaterialList.Add(tMakeupMat);
        tMakeupTargetRender.materials = tDressMaterialList.ToArray();
    }

    /// <summary>
    /// Returns the first renderer, in hierarchy order, whose name contains pName (case-sensitive),
    /// or null. The search includes this object itself and skips inactive children.
    /// </summary>
    private SkinnedMeshRenderer GetTargetRenderByName(string pName)
    {
        SkinnedMeshRenderer tResult = null;
        SkinnedMeshRenderer[] tRenderList = transform.GetComponentsInChildren<SkinnedMeshRenderer>();
        for (int i = 0; i < tRenderList.Length; i++)
        {
            if (tRenderList[i].name.Contains(pName))
            {
                tResult = tRenderList[i];
                break;
            }
        }
        return tResult;
    }


    public void SetSkinColor()
    {
        SkinnedMeshRenderer tSkinBodyRender = GetTargetRenderByName("body");
        if (tSkinBodyRender != null)
        {
            // Using .material gives this renderer its own material instance, so the tint does not
            // affect other characters that share the asset.
            tSkinBodyRender.material.color = skinColor;
        }

        // Any renderer whose name contains "head" matches, including one named with "_head_",
        // which makeup may also target.
        tSkinBodyRender = GetTargetRenderByName("head");
        if (tSkinBodyRender != null)
        {
            tSkinBodyRender.material.color = skinColor;
        }
    }

    public void SetSkinColor(Color pColor)
    {
        skinColor = pColor;

        SetSkinColor();
    }

    public void SetSkinColor(int pColorIndex)
    {
        // The colour comes from gameData's table; the stored value is then applied through the
        // parameterless overload.
        skinColor = gameData.GetColorByIndex(pColorIndex);

        SetSkinColor();
    }

}
