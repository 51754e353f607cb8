/*
 * Parameterless StrangeIoC signal; GameBubbleView restarts its bubble-tip cycle when it fires.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class CloseBubbleTipSignal:Signal
{
    
}
