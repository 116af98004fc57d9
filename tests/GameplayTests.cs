/*
 * These end-to-end tests play the game headless through the helpers of Play: they start at a
 * chosen level, click named objects, advance game time and then check which objects are found, the
 * HUD labels, the static save fields and the ad counters. Every fact begins on the empty save and
 * zeroed ad counters that the Play constructor sets up. Level indices run 1-1 = 0, 1-2 = 1, 1-3 =
 * 2, 2-1 = 3, 2-2 = 4, as RuleTests checks.
 */
using System.Collections.Generic;
using System.Linq;
using CommonCode;
using Game;
using UnityEngine;
using Xunit;

public class GameplayTests : Play
{
    [Fact]
    public void startShowsTheTitleOverTheBattleSceneAndTheCakesWithTheirBlocks()
    {
        // A stale index of 2 is set before a plain start so the test can show that startup puts
        // the player back at index 0.
        Game_SaveLoad.sStayLevelIndex = 2;
        Program.start(null);
        Assert.NotNull(find("uiPreloading"));
        // One second of game time is enough for the preloading screen to go away.
        wait(1);
        Assert.Null(find("uiPreloading"));
        Assert.Equal("candle", Game_SaveLoad.sSelectCandle);
        Assert.True(PlayerPrefs.HasKey("candle_candle"));
        Assert.Equal(0, Game_SaveLoad.sStayLevelIndex);
        Assert.NotNull(find("Ui_Title"));
        Assert.NotNull(find("Game_Scene_Battle"));
        // 1-1: a candle on both layers, a cherry only on the wider lower one; 1-2's cake waits beside it.
        var cake = find("cake_a").transform;
        Assert.Equal(2, cake.Find("layer0").childCount);
        Assert.Equal(1, cake.Find("layer1").childCount);
        Assert.NotNull(find("cake_b"));
    }

    [Fact]
    public void aTestLevelKeepsItsIndex()
    {
        start("1-3");
        click("btnStart");
        // Starting at 1-3 keeps index 2 through the title's start button, unlike the plain start
        // in the first test, which resets 2 to 0.
        Assert.Equal(2, Game_SaveLoad.sStayLevelIndex);
        Assert.Equal("1-3", hud("level"));
    }

    [Fact]
    public void titleStartRunsTheLevelWithHeartsAndASpinningCake()
    {
        start();
        click("btnStart");
        var cake = find("cake_a").transform;
        // The rotation is captured before half a second passes, so an unequal rotation afterwards
        // proves that the cake spins.
        var rotation = cake.rotation;
        wait(0.5f);
        Assert.Null(find("Ui_Title"));
        Assert.NotEqual(rotation, cake.rotation);
        Assert.Equal(3, shown("hpFrame"));
        // log captures the console output of the pause click, so the test can look for the text
        // "btn pause".
        Assert.Contains("btn pause", log(() => click("btnPause")));
    }

    [Fact]
    public void tapsStickCandlesCollectCherriesAndClearingSwapsTheCake()
    {
        start("1-2");
        click("btnStart");
        // In 1-2 the playing cake is cake_b, the one that waits beside cake_a in the first test,
        // so the first tap's candle is expected under cake_b.
        click("Ui_Battle");
        wait(0.6f);
        Assert.NotNull(find("cake_b").transform.Find("candle(Clone)"));
        Assert.Equal("1", hud("gold"));
        Assert.Equal(2, shown("hpFrame"));
        Assert.Equal(3, shown("shadowFrame"));
        click("Ui_Battle");
        wait(0.5f);
        // After the third tap the boss hint shows within one second, and one second later the HUD
        // has moved on to 1-3.
        click("Ui_Battle");
        wait(1);
        Assert.NotNull(find("bossHint"));
        wait(1);
        Assert.Equal("1-3", hud("level"));
        // The magnitude check allows for float error: cake_a has to be back at the origin as the
        // cake for 1-3, so the two cakes take turns.
        Assert.True(find("cake_a").transform.position.magnitude < 0.01f);
    }

    [Fact]
    public void levelEndGivesTheAwardThroughOpenAndGetThenTheNextLevel()
    {
        start("1-3");
        click("btnStart");
        // Three taps 0.5 s apart end 1-3, which is the last level of its group (isEndLevel(2) is
        // true), so the win title follows and the award is taken through Open and then Get.
        click("Ui_Battle");
        wait(0.5f);
        click("Ui_Battle");
        wait(0.5f);
        click("Ui_Battle");
        wait(0.4f);
        Assert.NotNull(find("winTitle"));
        wait(2);
        click("btnOpen");
        wait(0.5f);
        click("btnGet");
        wait(3);
        Assert.Equal(30, Game_SaveLoad.sGold);
        Assert.Equal("2-1", hud("level"));
        Assert.NotNull(find("Ui_Battle"));
    }

    [Fact]
    public void finalLevelGivesTheFinalAwardAndBringsBackTheTitle()
    {
        start("2-2");
        click("btnStart");
        // 2-2 is the last level, and its award has no Open step, so the test clicks Get directly
        // and expects 100 gold and the title again.
        clear(2);
        Assert.Null(find("btnOpen"));
        click("btnGet");
        wait(3);
        Assert.Equal(100, Game_SaveLoad.sGold);
        Assert.NotNull(find("Ui_Title"));
    }

    [Fact]
    public void aLossAtStageOneOffersRestartOnly()
    {
        start();
        click("btnStart");
        // In a loss on the first level the test expects the music stopped, one interstitial lock
        // count, and only a restart option, which brings the music back.
        lose();
        Assert.NotNull(find("Game_Scene_Lose"));
        Assert.NotNull(find("Ui_Lose_SoonRestart"));
        Assert.False(bgm.isPlaying);
        Assert.Equal(1, UnityAndroid._rtAdInterLock);
        click("btnRestart");
        wait(1);
        Assert.Null(find("Game_Scene_Lose"));
        Assert.NotNull(find("Ui_Battle"));
        Assert.True(bgm.isPlaying);
    }

    [Fact]
    public void aLaterLossDimsSevenCandlesThenRestartReplaysTheLevel()
    {
        // A loss at 1-2 offers an ad continue, and seven candle clones sit on the lose scene's
        // points candle_0 to candle_6.
        loseAtStageTwo();
        Assert.NotNull(find("Ui_Lose"));
        Assert.NotNull(find("btnAdContinue"));
        var points = find("Game_Scene_Lose").transform;
        for (int a = 0; a < 7; a++)
            Assert.Contains(Engine.objects, g => g.name == "candle(Clone)" && Vector3.Distance(g.transform.position, points.Find("candle_" + a).position) < 0.01f);
        // After nine seconds all seven flames are off and the ad gold button is shown; restarting
        // then goes back to 1-1, the start of the group.
        wait(9);
        Assert.Equal(7, Engine.objects.Count(g => g.name == "candle(Clone)" && !g.transform.Find("flame").gameObject.activeSelf));
        Assert.NotNull(find("btnAdGold"));
        click("btnRestart");
        wait(1);
        Assert.Equal("1-1", hud("level"));
        Assert.NotNull(find("Ui_Battle"));
    }

    [Fact]
    public void adContinueResumesTheLostStage()
    {
        loseAtStageTwo();
        click("btnAdContinue");
        wait(0.5f);
        Assert.Null(find("Ui_Lose"));
        // The ad continue keeps index 1 and the two hearts that were left, and isEnd() reports
        // none, so play goes on.
        Assert.Equal(1, Game_SaveLoad.sStayLevelIndex);
        Assert.Equal(2, shown("hpFrame"));
        Assert.Equal(eLevelStatus.none, Game_Level.rCurLevel.isEnd());
    }

    [Fact]
    public void adGoldAddsFifty()
    {
        loseAtStageTwo();
        int gold = Game_SaveLoad.sGold;
        // The same nine seconds as in the previous test are needed before btnAdGold can be
        // clicked.
        wait(9);
        click("btnAdGold");
        wait(1);
        Assert.Equal(gold + 50, Game_SaveLoad.sGold);
    }

    [Fact]
    public void changeLoadsByIndexOrIdAndLogsUnknownOnes()
    {
        start();
        var text = log(() =>
        {
            // Index 3 loads 2-1. The unknown index 9 and the unknown id 9-9 only log a message,
            // which the asserts below look for.
            Game_Level.change(3, true);
            Game_Level.change("2-2", true);
            Game_Level.change(9);
            Game_Level.change("9-9");
        });
        Assert.Contains("load level 2-1", text);
        Assert.Contains("load level 2-2", text);
        Assert.Contains("no level index : 9", text);
        Assert.Contains("no level at path : prefab/level/9-9", text);
    }

    [Fact]
    public void flashScreenFadesInHoldsAndCallsBackWhileShownThenHides()
    {
        start();
        var mask = Glb<Ui_GlbMask>.Inst.gameObject;
        var calls = new List<string>();
        // The second call comes before the first one's timings end and replaces it: neither
        // "killed" callback ever runs, since calls stays empty.
        Ui_GlbMask.flashScreen(Color.white, 0.2f, 0.2f, () => calls.Add("killed"), () => calls.Add("killed"));
        Ui_GlbMask.flashScreen(Color.white, 0.5f, 0.5f, 0.5f, () => calls.Add("in"), () => calls.Add("out " + mask.activeSelf));
        Assert.True(mask.activeSelf);
        // With 0.5 s fade in and 0.5 s hold, "in" comes between 0.9 s and 1.1 s. "out" records
        // True, so it runs while the mask is still active, and the mask is hidden by 1.7 s.
        wait(0.9f);
        Assert.Empty(calls);
        wait(0.2f);
        Assert.Equal(new[] { "in" }, calls);
        wait(0.6f);
        Assert.Equal(new[] { "in", "out True" }, calls);
        Assert.False(mask.activeSelf);
    }

    [Fact]
    public void unlockButtonSinksWhilePressedClicksAndIgnoresAllWhenLocked()
    {
        start();
        var button = find("btnStart").GetComponent<Ui_Comp_UnLockBtn>();
        var cover = button.transform.Find("cover");
        // Pressing sinks the cover to y 2 and releasing returns it to 8. While the button is
        // locked, press and click are both ignored; once it is unlocked, a click leaves the title
        // within 0.1 s.
        button.OnPointerDown(null);
        Assert.Equal(2, cover.localPosition.y, 3);
        button.OnPointerUp(null);
        Assert.Equal(8, cover.localPosition.y, 3);
        button.SetCanClick(false, Color.white, Color.white);
        button.OnPointerDown(null);
        button.OnPointerClick(null);
        wait(0.1f);
        Assert.Equal(8, cover.localPosition.y, 3);
        Assert.NotNull(find("Ui_Title"));
        button.SetCanClick(true, Color.white, Color.white);
        button.OnPointerClick(null);
        wait(0.1f);
        Assert.Null(find("Ui_Title"));
    }
}
