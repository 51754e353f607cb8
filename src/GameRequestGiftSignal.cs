/*
 * StrangeIoC signal that carries the GameSceneID of a finished scene; GameShowGift listens for it.
 */
using UnityEngine;

using strange.extensions.signal.impl;
public class GameRequestGiftSignal : Signal<GameSceneID>
{
}
