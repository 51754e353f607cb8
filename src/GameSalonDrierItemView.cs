/*
 * Runs a drag tool that dries the hair. Pressing hides this button's image, shows TargetGameObject
 * and starts the drop and hair animations. Dragging moves the tool under the pointer and casts a
 * ray from Trigger's screen position, and each GameWaterDropDownView found fades the drop meshes'
 * alpha a little. Releasing puts the tool back. When the alpha reaches 0, the drop and hair
 * objects are destroyed, the water children are hidden, completion signals are sent and isCanDrag
 * stays false. OnRegister must run before any pointer event, because it finds the camera and the
 * scene objects by name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using TabTale;

public class GameSalonDrierItemView : GameView , IPointerDownHandler, IPointerUpHandler, IDragHandler
{
   
    /// <summary>
    /// Shown only while the pointer is held; its local position at registration is the rest spot it
    /// returns to on release and on completion.
    /// </summary>
    public GameObject TargetGameObject;
    /// <summary>
    /// Its world position, projected to the screen, is where the water-drop ray starts, so
    /// detection follows this point on the tool rather than the finger.
    /// </summary>
    public GameObject Trigger;

    Vector3 initPosition;
    private Camera UICamera;

    private GameObject dropObj;
    private GameObject hairObj;
    /// <summary>
    /// Filled on the first DyeProgress call and then reused for every later fade step.
    /// </summary>
    private SkinnedMeshRenderer[] tempdropObjs;



    [Inject]
    public SoundManager soundManager { get; set; }
    public Transform waterParent;
    private int count;

    [Inject]
    public GameData gameData { get; set; }


    private bool isCanDrag = true;
    private int maxCount = 6 ;
    /// <summary>
    /// Alpha lost per second for each drop hit. At 0.3, one hit per frame empties colorValue from 1
    /// in about 3.3 seconds of dragging.
    /// </summary>
    private float speed = 0.3f;
    private float colorValue = 1;

    protected override void OnRegister()
    {
        base.OnRegister();
        
        initPosition = TargetGameObject.transform.localPosition;
        UICamera = GameObject.Find("Camera_UI").GetComponent<Camera>();

        hairObj = GameObject.Find("salon@hair");
        dropObj = GameObject.Find("salon@drop");
    }

    

    protected override void OnUnRegister()
    {
        UICamera = null;
        base.OnUnRegister();
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        if (isCanDrag)
        {
            dropObj.GetComponent<Animator>().Play("Base Layer.Drop_Start");
            hairObj.GetComponent<Animator>().Play("Base Layer.start");
            dropObj.GetComponent<Animator>().SetBool("isplaying",true);
            hairObj.GetComponent<Animator>().SetBool("isplaying",true);
            
            TallenorSignals.HairSalonPlayIdleAniSignal.Dispatch(false); 
            GetComponent<Image>().enabled = false;
            TargetGameObject.SetActive(true);
            // When the music layer is muted, the tool's own sound is muted too.
            if (soundManager.IsLayerMuted(SoundLayer.Music)&&TargetGameObject.GetComponentInChildren<AudioSource>()!=null)//静音
            {
                TargetGameObject.GetComponentInChildren<AudioSource>().mute =true;

            }

        }

        // Runs outside the isCanDrag check, so the hint hand is hidden even after drying has
        // finished.
        gameData.hideFeedTipHandSignal.Dispatch((int)TallenorSequenceSystem.HandType.DRYBTN);
        

    }
    public void OnDrag(PointerEventData eventData)
    {
        if (isCanDrag)
        {
            TargetGameObject.transform.position = UICamera.ScreenToWorldPoint(eventData.position);
            // Each entry in the list calls DyeProgress once. Two drops under the ray in one frame
            // therefore fade the drop object twice as fast.
            var views = GetComponents<GameWaterDropDownView>(UICamera, UICamera.WorldToScreenPoint(Trigger.transform.position));
            foreach (var item in views)
            {
                DyeProgress(item.gameObject);
            }            
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (isCanDrag)
        {
            // The end clips play only if the drop animator is still in Drop_Start. In either case
            // the isplaying flags are cleared.
            if (dropObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Drop_Start"))
            {
                dropObj.GetComponent<Animator>().Play("Base Layer.Drop_End");
                hairObj.GetComponent<Animator>().Play("Base Layer.end");
            }
            dropObj.GetComponent<Animator>().SetBool("isplaying", false);
            hairObj.GetComponent<Animator>().SetBool("isplaying", false);

            TargetGameObject.transform.localPosition = initPosition;
            TargetGameObject.SetActive(false);
            GetComponent<Image>().enabled = true;         
           
        }
    }

    void DyeProgress(GameObject water)
    {
        // Example: with speed 0.3 and a 0.02 s frame, colorValue falls by 0.006 per hit. The clamp
        // keeps it from going below 0.
        colorValue -= speed * Time.deltaTime;
        colorValue = Mathf.Clamp(colorValue, 0, 1);
        if (tempdropObjs == null)
        {
            tempdropObjs = dropObj.GetComponentsInChildren<SkinnedMeshRenderer>();
        }
        for (int i = 0; i < dropObj.GetComponentsInChildren<SkinnedMeshRenderer>().Length; i++)
        {
            foreach (var item in tempdropObjs[i].materials)
            {
                item.SetColor("_Color", new Color(1, 1, 1, colorValue));

            }
        }
        
        // This branch can run only once, because isCanDrag is cleared before the objects are
        // destroyed. After that, no pointer handler touches dropObj or hairObj again.
        if (colorValue <= 0 && isCanDrag)
        {
            isCanDrag = false;

            dropObj.GetComponent<Animator>().SetBool("isplaying", false);
            hairObj.GetComponent<Animator>().SetBool("isplaying", false);

            TargetGameObject.transform.localPosition = initPosition;
            TargetGameObject.SetActive(false);
            GetComponent<Image>().enabled = true;

            TallenorSignals.HairSalonPlayItemAnimationSignal.Dispatch(true);

            gameData.SetHairState.Dispatch(true);
            if (dropObj != null)
                Destroy(dropObj);
            if (hairObj != null)
                Destroy(hairObj);
            
            //水滴变换
            foreach (Transform item in waterParent)
            {
                item.gameObject.SetActive(false);
            }
        }
        

    }


    /// <summary>
    /// Casts a ray up to 1000 units through the screen point. For each hit, it searches the hit
    /// transform and its children for T. The list follows the RaycastAll order, which is not sorted
    /// by distance, and it is empty when nothing is hit.
    /// </summary>
    public static List<T> GetComponents<T>(Camera camera, Vector3 ScreenPos) where T : MonoBehaviour
    {
        Ray ray = camera.ScreenPointToRay(ScreenPos);
        RaycastHit[] hits = Physics.RaycastAll(ray,1000);
        List<RaycastHit> hitInfros = new List<RaycastHit>(hits);

        List<T> components = new List<T>();
        foreach (var item in hitInfros)
        {
            T component = item.transform.GetComponentInChildren<T>();
            if (component != null)
            {
                components.Add(component);
            }
        }
        return components;
    }
}
