// Stand-in for FingerGestures (touch gesture library), written for this project from its callers:
// plain gesture events carrying what the host or a test feeds in; src passes them on through
// TallenorSignals.
using UnityEngine;

public class FingerGestures
{
    public enum SwipeDirection
    {
        None,
        Right,
        Left
    }
}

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
