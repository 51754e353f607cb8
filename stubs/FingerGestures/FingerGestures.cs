// Stand-in for FingerGestures (touch gesture library), written for this project from its callers:
// gesture events, and the recognisers a scene holds beside the game's gesture handlers. There is
// no touch screen: the device (the host, or a test as the player's finger) gives a gesture already
// recognised, with its fingers on the screen, to FingerGestures.Give, and each recogniser of its
// kind sends it, as the library's recognisers do, to its own object's handler named by
// EventMessageName.
using UnityEngine;

public class FingerGestures
{
    public enum SwipeDirection
    {
        None,
        Right,
        Left
    }

    // The driver the real library does not have: a gesture made with that many fingers, which are
    // the screen's touches, at the gesture's position, while it is delivered, and are lifted after.
    public static void Give(GestureEvent gesture, int fingers = 1)
    {
        Touch[] touches = new Touch[fingers];
        for (int i = 0; i < fingers; i++) touches[i] = new Touch { fingerId = i, position = gesture.Position };
        EngineLoop.SetTouches(touches);
        foreach (GestureRecognizer recognizer in Object.FindObjectsOfType<GestureRecognizer>())
        {
            if (recognizer.enabled && recognizer.Recognizes(gesture, fingers))
            {
                recognizer.gameObject.SendMessage(recognizer.EventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
            }
        }
        EngineLoop.SetTouches();
    }
}

// A recogniser's message is named after it unless set: TapRecognizer sends OnTap, FingerDownDetector
// OnFingerDown.
public abstract class GestureRecognizer : MonoBehaviour
{
    public string EventMessageName;
    public int RequiredFingerCount = 1;

    protected GestureRecognizer()
    {
        EventMessageName = "On" + GetType().Name.Replace("Recognizer", "").Replace("Detector", "");
    }

    internal abstract bool Recognizes(GestureEvent gesture, int fingers);
}

public class GestureRecognizer<T> : GestureRecognizer where T : GestureEvent
{
    internal override bool Recognizes(GestureEvent gesture, int fingers)
    {
        return gesture is T && fingers == RequiredFingerCount;
    }
}

public class TapRecognizer : GestureRecognizer<TapGesture> { }
public class DragRecognizer : GestureRecognizer<DragGesture> { }
public class PinchRecognizer : GestureRecognizer<PinchGesture> { public PinchRecognizer() { RequiredFingerCount = 2; } }
public class SwipeRecognizer : GestureRecognizer<SwipeGesture> { }
public class FingerDownDetector : GestureRecognizer<FingerDownEvent> { }
public class FingerUpDetector : GestureRecognizer<FingerUpEvent> { }

public class GestureEvent
{
    public Vector2 Position { get; set; }
}

public class TapGesture : GestureEvent
{
}

// The game declares ContinuousGesturePhase itself, so Phase holds one of its values as an Enum
// (the callers' switch cases match it).
public class DragGesture : GestureEvent
{
    public System.Enum Phase { get; set; }
    public Vector2 DeltaMove { get; set; }
    public Vector2 TotalMove { get; set; }
}

public class PinchGesture : GestureEvent
{
    public System.Enum Phase { get; set; }
    public float Delta { get; set; }
}

public class SwipeGesture : GestureEvent
{
    public FingerGestures.SwipeDirection Direction { get; set; }
}

public class FingerDownEvent : GestureEvent
{
}

public class FingerUpEvent : GestureEvent
{
}
