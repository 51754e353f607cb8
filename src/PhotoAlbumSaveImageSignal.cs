/*
 * Declares a strange signal whose single payload is a string.
 */
using strange.extensions.signal.impl;

public class PhotoAlbumSaveImageSignal : Signal<string>
{

}
