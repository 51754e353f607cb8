/*
 * A StrangeIoC signal whose listeners each receive one bool.
 */
using strange.extensions.signal.impl;

public class SetButtonStateSignal : Signal<bool>
{

}
