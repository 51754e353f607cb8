// One row of the rank table; videoIndex is the rival's place in the saved rank video list.
public class RankList
{
    public string playerName;
    public int playerShows;
    public int playerFans;
    public bool isMy;
    public int videoIndex;

    public RankList(string pName, int pShows, int pFans, bool pIsMy, int pVideoIndex = 0)
    {
        playerName = pName;
        playerShows = pShows;
        playerFans = pFans;
        isMy = pIsMy;
        videoIndex = pVideoIndex;
    }
}
