using strange.extensions.signal.impl;

/// <summary>
/// Carries tallenorAssetData, whose targetIconPaths holds one path. The path is empty after a cancel or
/// a refused permission.
/// </summary>
public class ResultPickImageByAlbumSignal : Signal<TallenorAssetData>
{
}
