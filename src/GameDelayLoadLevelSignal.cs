/*
 * Carries a flag; while true, a scene load holds before its closing animation.
 */
using strange.extensions.signal.impl;

public class GameDelayLoadLevelSignal : Signal<bool>
{

}
