/*
 * Each frame, copies the x and y of targetTrans's local position onto this object with z set to 0.
 * The positions are local, so the two objects line up only when their parents share a space.
 */
using UnityEngine;

public class GameStarMoveView : MonoBehaviour
{

    public Transform targetTrans;



    void Update()
    {

        if (targetTrans != null)
        {
            transform.localPosition = new Vector3(targetTrans.localPosition.x, targetTrans.localPosition.y, 0);
        }
    }

}
