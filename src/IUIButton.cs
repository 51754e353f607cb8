/*
 * Combines Unity pointer click, down and up handling with layer type, animation and touch
 * settings.
 */
using UnityEngine.EventSystems;

public interface IUIButton : IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    ButtonLayerType type { get; set; }

    bool useAnimation { get; set; }

    bool allowTouch { get; set; }
}
