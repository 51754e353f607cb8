/*
 * Carries a MyStatusType naming which status popup to show.
 */
using strange.extensions.signal.impl;

public class GameLoadMyStatusSignal : Signal<MyStatusType>
{

}
