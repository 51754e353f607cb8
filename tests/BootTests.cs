/*
 * Checks that a second boot on the same data folder loads what the first boot's record stored, and
 * that the star cap follows ShowCompleteTimes.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootLoadsTheRecordThatTheLastRunSaved()
    {
        string folder = GameFixture.NewDataFolder();
        GameFixture.Boot(folder);
        var record = GameFixture.Get<GameRecordStateModel>();
        Assert.True(GameData.Instance.AppIsNewInstalled);
        Assert.Equal("Mia", GameData.Instance.curCharacterName);
        Assert.Equal(2, record.maxStar);
        // Stored under the name key, this value is what the second boot on the same folder must
        // bring back as curCharacterName.
        record.SetData(GameData.Instance.characterNameKey, "Zoe");

        GameFixture.Boot(folder);
        Assert.False(GameData.Instance.AppIsNewInstalled);
        Assert.Equal("Zoe", GameData.Instance.curCharacterName);
    }

    [Fact]
    public void StarCapIsTwoUntilTwoShowsAreCompleteThenThree()
    {
        string folder = GameFixture.NewDataFolder();
        GameFixture.Boot(folder);
        // With one completed show the cap stays at 2 after a reboot; at two it becomes 3.
        GameFixture.Get<GameRecordStateModel>().ShowCompleteTimes = 1;
        GameFixture.Boot(folder);
        var record = GameFixture.Get<GameRecordStateModel>();
        Assert.Equal(2, record.maxStar);

        record.ShowCompleteTimes = 2;
        GameFixture.Boot(folder);
        Assert.Equal(3, GameFixture.Get<GameRecordStateModel>().maxStar);
    }
}
