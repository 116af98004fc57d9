/*
 * These tests check the game's rules one at a time: the level index questions of Vals at the edges
 * of the five levels, the minimum angle between candles, and the ad counters. The tests other than
 * the first start the game first and then read or set static state directly.
 */
using Game;
using UnityEngine;
using Xunit;

public class RuleTests : Play
{
    [Fact]
    public void valsAnswersIndexQuestionsAtLevelBoundaries()
    {
        var vals = Vals.Inst;
        Assert.Null(vals.getLevelData(-1));
        // There are five levels, indices 0 to 4, so -1 and 5 both give null.
        Assert.Null(vals.getLevelData(5));
        Assert.Equal(2, vals.getLevelIndex(Resources.Load<Data_Level>("prefab/level/1-3")));
        // Indices 0 to 2 belong to the group that starts at 0, and 3 to 4 to the group that starts
        // at 3. Each group ends at its last index, 2 or 4.
        Assert.Equal(0, vals.getLevelStartIndex(2));
        Assert.Equal(3, vals.getLevelStartIndex(3));
        Assert.Equal(3, vals.getLevelStartIndex(4));
        Assert.False(vals.isEndLevel(1));
        Assert.True(vals.isEndLevel(2));
        Assert.True(vals.isEndLevel(4));
        Assert.False(vals.isFinalLevel(4));
        // isFinalLevel is true for 5, one past the last index, and false for 4.
        Assert.True(vals.isFinalLevel(5));
    }

    // 2-1 spins 120 degrees a second and has no blocks: two candles clear it unless the second lands within 15 degrees.
    [Theory]
    [InlineData(0.1f, eLevelStatus.lose)]
    [InlineData(0.15f, eLevelStatus.win)]
    public void aCandleWithinFifteenDegreesOfAnotherLoses(float gap, eLevelStatus status)
    {
        // At 120 degrees a second, a gap of 0.1 s puts the second candle 12 degrees from the
        // first, which loses, and 0.15 s puts it 18 degrees away, which wins.
        start("2-1");
        click("btnStart");
        click("Ui_Battle");
        wait(gap);
        click("Ui_Battle");
        Assert.Equal(status, Game_Level.rCurLevel.isEnd());
        // A third tap after the level has ended leaves the status as it was.
        click("Ui_Battle");
        Assert.Equal(status, Game_Level.rCurLevel.isEnd());
    }

    [Fact]
    public void adsFollowTheCooldownTheContinuesLeftAndTheInterstitialCount()
    {
        start();
        var ads = UnityAndroid.Inst;
        UnityAndroid._rtAdContinueCd = 1;
        UnityAndroid._rtAdContinueNum = 1;
        // With a cooldown of 1, both ad offers are refused, even with one continue left.
        Assert.False(ads.canAdContinue());
        Assert.False(ads.canAdGold());
        Game_Level.change(1, true);
        // With the same counters set, the test expects both offers allowed after changing to index
        // 1.
        Assert.True(ads.canAdContinue());
        Assert.True(ads.canAdGold());
        UnityAndroid._rtAdContinueNum = 0;
        Assert.False(ads.canAdContinue());
        Game_Level.change(0, true);
        // Changing to index 0 refills the continues left to the configured count.
        Assert.Equal(Config_Dalvetor.Inst._adContinueNum, UnityAndroid._rtAdContinueNum);
        UnityAndroid._rtAdInterLock = Config_Dalvetor.Inst._adInterLockNum - 1;
        Assert.False(ads.canAdInter());
        UnityAndroid._rtAdInterLock++;
        // The interstitial is allowed once the lock count reaches the configured number, and
        // showing it blocks it again.
        Assert.True(ads.canAdInter());
        ads.showAdInter();
        Assert.False(ads.canAdInter());
    }
}
