using strange.extensions.signal.impl;

// Signals bound in GameContext.

// Index of the camera position and angle the cover shoot camera goes back to.
public class CameraResetSignal : Signal<int> { }

// The map's entry sequence is over and its buttons take input.
public class CanClickButtonSignal : Signal { }

public class CloseRankAndVideoSignal : Signal { }

// GameData's master and deputy properties have changed.
public class DressCodesChangeSignal : Signal { }

public class RequestDressCodesSignal : Signal { }

// Index of the rank table page shown.
public class RankTableSelectSignal : Signal<int> { }

// The button pressed or released, which plays its touch animation.
public class GameUITouchDownAnimationSignal : Signal<UnityEngine.Transform> { }

public class GameUITouchUpAnimationSignal : Signal<UnityEngine.Transform> { }

// True while the UI buttons must ignore touches.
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
