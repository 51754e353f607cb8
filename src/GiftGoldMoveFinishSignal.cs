/*
 * Parameterless signal fired on scene completion and when the gift view registers.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class GiftGoldMoveFinishSignal:Signal
{
    
}
