/*
 * Declares a scene-load request carrying a GameSceneID, and a load-finished signal with no
 * payload.
 */
using strange.extensions.signal.impl;

public class GameLoadLevelSignal : Signal<GameSceneID>
{

}

public class GameLoadLevelFinishedSignal : Signal
{
}
