/// <summary>
/// The tutorial sequence's names.
/// </summary>
public class TallenorSequenceSystem
{
    /// <summary>
    /// Tip hands by the index that showFeedTipHandSignal and hideFeedTipHandSignal carry; the salon
    /// shows its step tips, the dryer's among them, on hand 1.
    /// </summary>
    public enum HandType
    {
        DRYBTN = 1,
    }
}
