/*
 * Sets face and body shape for one character from design-step choices. Three GameData signals each
 * carry a transform, and a handler acts only when that transform is this object's own. Every
 * handler leads into SetMorphValue, which turns a DesignFaceStep into blend-shape weights,
 * material colours or fat-level collider sizes. These are applied to the assets that the sibling
 * GameCharacterController returns for each AssetCategoryType. ProcessTargetMorphEvent replays
 * every stored step from DesignFaceDataDic, while the by-type handler replays only the Eye step.
 * Listeners are added in OnRegister and removed in OnUnRegister, so the component reacts only
 * while it is registered.
 */
using UnityEngine;
using TabTale;

public class GameMorphController : GameView
{
    [Inject]
    public GameData
        gameData { get; set; }

    private DesignFaceStep curDesignFaceStep;
    /// <summary>
    /// Fat range: level 0 maps to minFatValue and level maxFatLevel maps to maxFatValue, both in
    /// SetFatValue and in SetClothCapsuleColliders.
    /// </summary>
    private float minFatValue = 0f;
    private int maxFatLevel = 5;
    private float maxFatValue = 100f;

    protected override void OnRegister ()
    {
        base.OnRegister ();
        gameData.setTargetMorphValueSignal.AddListener (ProcessTargetMorphEvent);
        gameData.setTargetMorphValueByIndexSignal.AddListener (ProcessSetMorphValueByIndexEvent);
        gameData.setTargetMorphValueByTypeSignal.AddListener (ProcessSetMorphValueByTypeEvent);
    }

    protected override void OnUnRegister ()
    {
        gameData.setTargetMorphValueSignal.RemoveListener (ProcessTargetMorphEvent);
        gameData.setTargetMorphValueByIndexSignal.RemoveListener (ProcessSetMorphValueByIndexEvent);
        gameData.setTargetMorphValueByTypeSignal.RemoveListener (ProcessSetMorphValueByTypeEvent);

        base.OnUnRegister ();
    }

    void ProcessTargetMorphEvent (Transform pTrans)
    {
        // All characters share these signals, so this check stops a change meant for one character
        // from touching the others.
        if (pTrans != this.transform) {
            return;
        }

        // Reapplies the stored index of each step in dictionary order; a step with no entry is
        // left as it is.
        foreach (DesignFaceStep target in gameData.DesignFaceDataDic.Keys) {
            SetMorphValue (target, gameData.DesignFaceDataDic [target]);
        }
    }

    void ProcessSetMorphValueByTypeEvent (Transform pTrans, AssetCategoryType pType)
    {
        if (pTrans != this.transform) {
            return;
        }

        // Only eye-related categories do any work: they reapply the stored Eye index, so
        // DesignFaceDataDic must already hold an Eye key or the Dictionary indexer throws. Head,
        // body and eye-shadow types are accepted but do nothing.
        switch (pType) {
            case AssetCategoryType.Basic_Head:
            case AssetCategoryType.Basic_Body:
            case AssetCategoryType.Basic_EyeShadow:
            case AssetCategoryType.Makeup_EyeShadow:
                break;
            case AssetCategoryType.Basic_Eye:
            case AssetCategoryType.Basic_Eyelash:
            case AssetCategoryType.Makeup_Eyecolor:
            case AssetCategoryType.Makeup_Eyelash:
                SetMorphValue (DesignFaceStep.Eye, gameData.DesignFaceDataDic [DesignFaceStep.Eye]);
                break;
            default:
                break;

        }
    }

    void ProcessSetMorphValueByIndexEvent (Transform pTrans, DesignFaceStep pStep, int pIndex)
    {
        if (pTrans != this.transform) {
            return;
        }

        SetMorphValue (pStep, pIndex);
    }

    /// <summary>
    /// pIndex means a shape choice for Face, Eye, Nose and Mouth, a palette index for Skin and
    /// SkinOther, and a fat level for Fat. Steps with no case are ignored.
    /// </summary>
    public void SetMorphValue (DesignFaceStep pStep, int pIndex)
    {
        switch (pStep) {
            case DesignFaceStep.Face:
                SetSignalMorphValue (pIndex, 6, AssetCategoryType.Basic_Head);
                break;

            case DesignFaceStep.Eye:
                // Eye writes the same choice to head shapes 18 to 23 and to shapes 0 to 5 on the
                // eye-colour and eyelash assets, so all three meshes stay in step.
                SetSignalMorphValue (pIndex, 18, AssetCategoryType.Basic_Head);
                SetSignalMorphValue (pIndex, 0, AssetCategoryType.Makeup_Eyecolor);
                SetSignalMorphValue (pIndex, 0, AssetCategoryType.Basic_Eyelash);

                break;

            case DesignFaceStep.Nose:
                SetSignalMorphValue (pIndex, 12, AssetCategoryType.Basic_Head);
                break;

            case DesignFaceStep.Mouth:
                SetSignalMorphValue (pIndex, 0, AssetCategoryType.Basic_Head);
                break;

            case DesignFaceStep.Skin:
                // Head, body and eye-shadow get the same colour, so the skin matches across
                // separate meshes.
                SetSkinColorValue (pIndex, AssetCategoryType.Basic_Head);
                SetSkinColorValue (pIndex, AssetCategoryType.Basic_Body);
                SetSkinColorValue (pIndex, AssetCategoryType.Basic_EyeShadow);
                break;
            
            case DesignFaceStep.SkinOther:
                // SkinOther recolours two scene objects found by name, not character assets.
                SetSkinOther (pIndex, "Sphere");
                SetSkinOther (pIndex, "Sphere1");
                break;

            case DesignFaceStep.Fat:
                // The colliders are resized first, then the same level is written as weight 0 on
                // the body and on each listed clothing item.
                SetClothCapsuleColliders (pIndex);
                SetFatValue (pIndex, AssetCategoryType.Basic_Body);
                SetFatValue (pIndex, AssetCategoryType.Dressup_Skirts);
                SetFatValue (pIndex, AssetCategoryType.Dressup_Top);
                SetFatValue (pIndex, AssetCategoryType.Dressup_Socks);
                SetFatValue (pIndex, AssetCategoryType.Dressup_WristBand);
                break;

        }
    }

    /// <summary>
    /// 设置脸型 大眼睛 鼻子 嘴巴的MorphValue
    /// </summary>
    /// <param name="pIndex">P index.</param>
    /// <param name="pStartIndex">P start index.</param>
    /// <param name="pType">P type.</param>
    void SetSignalMorphValue (int pIndex, int pStartIndex, AssetCategoryType pType)
    {
        // Writes a one-hot group of six blend shapes, pStartIndex to pStartIndex+5, on the first
        // renderer only. Example: Face with pIndex 2 sets shape 8 to 100 and shapes 6, 7, 9, 10
        // and 11 to 0. A pIndex outside 0 to 5 sets all six to 0.
        GameCharacterController tempCharacterController = this.transform.GetComponent<GameCharacterController> ();
        if (tempCharacterController == null) {
            return;
        }

        TallenorAssetData tempStatus = tempCharacterController.GetDressupStatusRef (pType);

        // Returns early when the category has no asset or no renderer.
        if (tempStatus == null || tempStatus.targetSMRs.Count < 1) {
            return;
        }
        
        if (tempStatus.targetSMRs [0] != null) {
            for (int ii = 0; ii < 6; ii++) {
                float tempValue = pIndex == ii ? 100 : 0;
                tempStatus.targetSMRs [0].SetBlendShapeWeight (pStartIndex + ii, tempValue);
            }
        }
    }

    /// <summary>
    /// 设置肤色
    /// </summary>
    /// <param name="pIndex">P index.</param>
    void SetSkinColorValue (int pIndex, AssetCategoryType pType)
    {
        GameCharacterController tempCharacterController = this.transform.GetComponent<GameCharacterController> ();
        if (tempCharacterController == null) {
            return;
        }
        
        TallenorAssetData tempStatus = tempCharacterController.GetDressupStatusRef (pType);
        if (tempStatus == null) {
            return;
        }
        
        Color tempColor = gameData.GetColorByIndex (pIndex);

        // The materials array of each renderer holds that renderer's own instances, so recolouring
        // all of them leaves other objects that share the source material untouched.
        for (int ii = 0; ii < tempStatus.targetSMRs.Count; ii++) {
            Material[] tempMats = tempStatus.targetSMRs [ii].materials;
            for (int jj = 0; jj < tempMats.Length; jj++) {
                tempMats [jj].color = tempColor;
            }
        }
    }

    void SetSkinOther (int pIndex, string mstr)
    {
        // Searches the loaded scenes by name on every call; the colour comes from the same palette
        // as the skin.
        MeshRenderer obj = GameObject.Find (mstr).GetComponent<MeshRenderer> ();
        Color mColor = gameData.GetColorByIndex (pIndex);
        obj.material.color = mColor;
    }

    /// <summary>
    /// 设置胖瘦
    /// </summary>
    /// <param name="pIndex">P index.</param>
    void SetFatValue (int pIndex, AssetCategoryType pType)
    {
        GameCharacterController tempCharacterController = this.transform.GetComponent<GameCharacterController> ();
        if (tempCharacterController == null) {
            return;
        }
        
        TallenorAssetData tempStatus = tempCharacterController.GetDressupStatusRef (pType);
        if (tempStatus == null || tempStatus.targetSMRs == null) {
            return;
        }

        // Linear map from level to weight. With 0, 100 and 5, level 3 gives (100 * 3) / 5 + 0 =
        // 60, and level 5 gives 100.
        float tempValue = ((maxFatValue - minFatValue) * pIndex) / maxFatLevel + minFatValue;

        for (int ii = 0; ii < tempStatus.targetSMRs.Count; ii++) {
            // Only renderers whose mesh has at least one blend shape get shape 0 set; the others
            // are skipped.
            if (tempStatus.targetSMRs [ii].sharedMesh.blendShapeCount > 0) {
                tempStatus.targetSMRs [ii].SetBlendShapeWeight (0, tempValue);
            }
        }
    }

    void SetClothCapsuleColliders (int pIndex)
    {
        // Each table has six entries, one slot per collider. Slot i of every table goes to the
        // i-th CapsuleCollider found under the first child, in GetComponentsInChildren order.
        Vector3[] startCenterArr = new Vector3[] {
            new Vector3 (0.016f, -0.007f, 0),
            new Vector3 (0.005f, -0.0078f, 0f),
            new Vector3 (-0.101f, -0.003f, 0.007f),
            new Vector3 (-0.101f, -0.003f, -0.007f),
            new Vector3 (0, -0.005f, 0f),
            Vector3.zero
        };

        float[] startRadiusArray = new float[] { 0.071f,
            0.06f,
            0.06f,
            0.06f,
            0.07f,
            0.09f
        };

        float[] startHeightArray = new float[] { 0.2075f,
            0.17f,
            0.24f,
            0.24f,
            0.13f,
            0.19f
        };

        Vector3[] endCenterArr = new Vector3[] {
            new Vector3 (0.017f, -0.02f, 0f),
            new Vector3 (0, -0.009f, 0),
            new Vector3 (-0.101f, -0.003f, -0.01f),
            new Vector3 (-0.101f, -0.003f, 0.01f),
            new Vector3 (0, -0.02f, 0f),
            Vector3.zero
        };
        
        float[] endRadiusArray = new float[] { 0.1f,
            0.09f,
            0.07f,
            0.07f,
            0.11f,
            0.11f
        };

        float[] endHeightArray = new float[] { 0.27f,
            0.23f,
            0.24f,
            0.24f,
            0.23f,
            0.22f
        };

        // Fraction of the way from start to end: level 0 gives 0 and maxFatLevel gives 1.
        float temp = (float)pIndex / (float)maxFatLevel;

        CapsuleCollider[] tempArr = this.transform.GetChild (0).GetComponentsInChildren<CapsuleCollider> ();

        for (int ii = 0; ii < tempArr.Length; ii++) {
            // Each value is interpolated linearly. For example, level 2 gives a fraction of 0.4,
            // and the first radius becomes 0.071 + (0.1 - 0.071) * 0.4 = 0.0826.
            Vector3 tempPos = (endCenterArr [ii] - startCenterArr [ii]) * temp + startCenterArr [ii];
            tempArr [ii].center = tempPos;

            float tempRadius = (endRadiusArray [ii] - startRadiusArray [ii]) * temp + startRadiusArray [ii];
            tempArr [ii].radius = tempRadius;

            float tempHeight = (endHeightArray [ii] - startHeightArray [ii]) * temp + startHeightArray [ii];
            tempArr [ii].height = tempHeight;
        }
    }
}
