public class TallenorSequenceSystem
{
    // Tip hand index of showFeedTipHandSignal.
    public enum HandType
    {
        DRYBTN = 1,
    }
}
