/*
 * Signals that carry the selected photo index, or an index with its new sprite.
 */
using strange.extensions.signal.impl;

public class SelectPhotoChangeSignal : Signal<PhotoIndex>
{
}

public class PhotoSpriteChangeSingnal : Signal<PhotoIndex,UnityEngine.Sprite>
{
}
