/*
 * Spawns a shadow object under this character in OnRegister and keeps it under the Bip001 child
 * every frame. InitCharacterSignal only records the character name, and only when its bone
 * transform is this one.
 */
using UnityEngine;
using TabTale;

public class GamePlayerShadowController : GameView
{
    string selfCharacterName;

    [Inject]
    public InitCharacterSignal
        initCharacterSignal { get; set; }

    string shadowPrefab = "ModelPrefabs/doll_yinying";
    public GameObject
        shadowTrans;
    public Transform
        shadowFlowTrans;
    public Vector3
        offsetPos = Vector3.up * 0.001f;

    public Vector3
        scale = Vector3.one * 6f;

    float toScaleFactor = 6f;

    Material targetMaterial;
    public Color tarfgetColor = Color.clear;

    float minShadowDis = 0;
    bool initMinDis = false;
    protected override void OnRegister ()
    {
        base.OnRegister ();
        initCharacterSignal.AddListener (InitCharacterEvent);

        InitShodow ();
    }

    protected override void OnUnRegister ()
    {
        initCharacterSignal.RemoveListener (InitCharacterEvent);
        base.OnUnRegister ();
    }

    void InitCharacterEvent (TallenorCharacterData pTargetData)
    {
        if (pTargetData.targetBoneTrans != this.transform) {
            return;
        }
        selfCharacterName = pTargetData.targetPersonName;
    }

    void InitShodow ()
    {
        shadowTrans = GameObject.Instantiate (Resources.Load (shadowPrefab, typeof(GameObject))) as GameObject;
        shadowTrans.transform.SetParent (this.transform);
        shadowTrans.transform.localScale = scale;

        // Transform.Find with a plain name searches direct children only; if Bip001 is missing,
        // Update does nothing.
        shadowFlowTrans = this.transform.Find ("Bip001");
        // Reading material gives this renderer its own instance, and its starting colour is kept
        // in tarfgetColor.
        targetMaterial = shadowTrans.GetComponent<Renderer> ().material;
        tarfgetColor = targetMaterial.color;
    }

    void Update ()
    {
        if (shadowFlowTrans == null) {
            return;
        }

        if (shadowTrans == null) {
            return;
        }

        Vector3 tempPos = shadowFlowTrans.position;
        // Follows the bone in world space, then sets the local height to zero and adds offsetPos,
        // so the shadow sits 0.001 above this transform's local height 0.
        shadowTrans.transform.position = tempPos;

        tempPos = shadowTrans.transform.localPosition;
        tempPos.y = 0;
        tempPos += offsetPos;

        shadowTrans.transform.localPosition = tempPos;
    }
}
