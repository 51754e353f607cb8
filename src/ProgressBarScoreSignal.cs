/*
 * Carries the progress bar's clamped scene value, as an int, after each increment.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class ProgressBarScoreSignal:Signal<int>
{
    
}
