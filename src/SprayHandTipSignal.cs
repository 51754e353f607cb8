using UnityEngine;
using strange.extensions.signal.impl;

/// <summary>
/// 手指提示广播器。
/// </summary>
public class SprayHandTipSignal:Signal<bool>
{
	
}
