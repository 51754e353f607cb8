/*
 * Setting ButtonName loads a Sprite from Resources at that path and applies it, at native size, to
 * every Image in needChangeSprites; if none loads, it logs an error and leaves the images
 * unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShowEffectButtonView : MonoBehaviour
{
    public string ButtonName
    {
        set
        {
            _buttonName = value;

            Sprite sprite = Resources.Load(_buttonName,typeof (Sprite)) as Sprite;
            if (null == sprite)
            {
                Debug.LogError("---------image url is error-----"+value);
                return;
            }
            foreach (Image w in needChangeSprites)
            {
                w.sprite = sprite;
                w.SetNativeSize();

            }

        }
    }

    [SerializeField]
    private Image[] needChangeSprites;

    public String effectName;

    private string _buttonName;
}
