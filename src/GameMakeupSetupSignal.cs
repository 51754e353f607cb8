/*
 * Carries a makeup category and pattern texture to the setup command.
 */
using strange.extensions.signal.impl;
using UnityEngine;

public class GameMakeupSetupSignal : Signal<AssetCategoryType, Texture2D>
{
}
