using strange.extensions.signal.impl;

// Signals bound in GameContext. Those with a payload carry what their dispatchers pass; the
// others are bound for listeners and dispatchers to come.

/// <summary>
/// Index of the camera position and angle the cover shoot camera goes back to.
/// </summary>
public class CameraResetSignal : Signal<int> { }

/// <summary>
/// The map's entry sequence is over and its buttons take input.
/// </summary>
public class CanClickButtonSignal : Signal { }

public class CloseRankAndVideoSignal : Signal { }

/// <summary>
/// GameData's master and deputy properties have changed.
/// </summary>
public class DressCodesChangeSignal : Signal { }

public class RequestDressCodesSignal : Signal { }

/// <summary>
/// Index of the rank table page shown.
/// </summary>
public class RankTableSelectSignal : Signal<int> { }

/// <summary>
/// The button pressed or released, which plays its touch animation.
/// </summary>
public class GameUITouchDownAnimationSignal : Signal<UnityEngine.Transform> { }

public class GameUITouchUpAnimationSignal : Signal<UnityEngine.Transform> { }

/// <summary>
/// True while the UI buttons must ignore touches.
/// </summary>
public class ForbidButtonUITouchSignal : Signal<bool> { }

public class CloseOrOpenDoor : Signal { }

public class EnterSceneBtnEnableSignal : Signal { }

public class ShowUISplashScreenSignal : Signal { }

public class HideUISplashScreenSignal : Signal { }

public class MainSceneAddStarSignal : Signal { }

public class ProgressBarSignal : Signal { }

public class ScoreBarFullSignal : Signal { }

public class ScoreValueResetSignal : Signal { }

public class TShowCameraEffectSignal : Signal { }

public class TShowScoreChangeSignal : Signal { }

public class TShowSendScoreSignal : Signal { }
