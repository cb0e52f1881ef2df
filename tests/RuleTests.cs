/*
 * Pins down the numeric rules that the jobs rest on: price, sell and earning formulas, the road
 * cap, the grid layout, the top car level, the idle prize cap and minimum, ad cooldowns, rate
 * prompt conditions, the free car limit, the saved list format and money texts. Each test builds a
 * scene with Game.Saved and then calls the managers' static instances or drives commands, as
 * JobTests does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on: formulas, caps, cooldowns, allowances and saved state.</summary>
public class RuleTests
{
    [Fact]
    public void PricesSellValuesAndLevelTargetsFollowTheFormulas()
    {
        // The host is not kept, because the scene is built only so that the manager instances
        // exist.
        Game.Saved(new string[0]);
        FormulaManager formulas = FormulaManager.instance;
        var prices = new List<double>();
        // Each upgrade step raises the basic price: 100, then 107, then 115.
        for (int i = 0; i < 3; i++)
        {
            prices.Add(formulas.getCarBuyValue());
            formulas.incrementBaseUpgradeLevel(1);
        }
        Assert.Equal(new double[] { 100, 107, 115 }, prices);
        Assert.Equal((1901.0, 25.0 * 8), (formulas.getCarBuyValue(2), formulas.getCarPerRoundEarningValue(4)));
        formulas.incrementBaseUpgradeLevel(2);
        // Two more steps give 2234 for car 2 and 123 for car 1, the fourth price Job02 pays.
        Assert.Equal((2234.0, 123.0), (formulas.getCarBuyValue(2), formulas.getCarBuyValue(1)));
        formulas.BaseUpgradeLevel = 1;
        // At BaseUpgradeLevel 1, car 3 sells for 141, against 161 at level 3 in Job09.
        Assert.Equal(141, formulas.getCarSellValue(3));
        GameManager.instance.Level = 2;
        // Level 2 needs 7 merges.
        Assert.Equal(7, formulas.getCompleteValueForLevel());
    }

    [Fact]
    public void TheRoadHoldsAtMostTenCars()
    {
        var cars = new List<string>();
        for (int i = 0; i < 10; i++)
        {
            cars.Add("1_1");
        }
        cars.Add("1_0");
        // Level 12 would allow more, but both the count and the allowance read 10, and the
        // eleventh car is refused.
        Host host = Game.Saved(cars.ToArray(), ("Level", 12));
        Assert.Equal(("10", "10"), (UIManager.instance.onRoadText.text, UIManager.instance.onRoadAllowedText.text));
        host.Run("drag 10 road");
        Assert.False(host.scene.slots[10].carInfo.onRoad);
    }

    [Fact]
    public void SlotsFillRowsTwoAtATimeThenOneARow()
    {
        Game.Saved(new string[0]);
        var layouts = new List<string>();
        foreach (int count in new[] { 4, 7, 12, 20 })
        {
            GridManager.instance.SetRowItems(count);
            layouts.Add(string.Join(",", GridManager.instance.rows.ConvertAll(r => r.itemCount)));
        }
        // Five rows: each takes two until all rows hold two, then the extras go one a row from the
        // top. So 7 is 2+2+2+1, and 12 is 5×2 plus one each for rows 0 and 1.
        Assert.Equal(new[] { "2,2,0,0,0", "2,2,2,1,0", "3,3,2,2,2", "4,4,4,4,4" }, layouts);
    }

    [Fact]
    public void MergingTopCarsStaysAtCar20()
    {
        Host host = Game.Saved(new[] { "20_0", "20_0" });
        host.Run("drag 1 0");
        // Two car 20s still merge, emptying slot 1, but the result stays car 20.
        Assert.Equal((20, 0), (host.Car(0), host.Car(1)));
    }

    [Fact]
    public void TheIdlePrizeIsCappedAndHasAMinimumOnlyWhileCarsEarn()
    {
        string threeDaysAgo = DateTime.Now.AddDays(-4).ToString();
        Game.Saved(new[] { "10_1" }, ("LastOpenDate", threeDaysAgo));
        // Four days offline with car 10 on the road is capped at 5000.
        Assert.Equal(50 * 100, GameManager.instance.IdlePrizeMoney);

        string anHourAgo = DateTime.Now.AddHours(-1).ToString();
        Game.Saved(new[] { "1_1" }, ("LastOpenDate", anHourAgo), ("BaseUpgradeLevel", 20));
        double price = FormulaManager.instance.getCarBuyValue(1);
        // With car 1 and BaseUpgradeLevel 20, an hour's prize is about twelve times the car 1
        // price (within -1 and +5).
        Assert.InRange(GameManager.instance.IdlePrizeMoney, price * 12 - 1, price * 12 + 5);

        Game.Saved(new[] { "1_0" }, ("LastOpenDate", anHourAgo));
        // With no car on the road there is no prize and no panel.
        Assert.Equal(0, GameManager.instance.IdlePrizeMoney);
        Assert.False(UIManager.instance.rewardPanel.activeSelf);
    }

    [Fact]
    public void OpeningInterstitialsWaitForTheirCooldowns()
    {
        Host host = Game.Saved(new string[0], ("maxMergedLevel", 6));
        // The first opening interstitial waits 39 seconds from launch, and the next one waits at
        // least 59 seconds after it.
        Assert.DoesNotContain("interstitial", Game.Printed(() => host.Run("wait 38", "openingad")));
        Assert.Contains("interstitial", Game.Printed(() => host.Run("wait 1", "openingad")));
        Assert.DoesNotContain("interstitial", Game.Printed(() => host.Run("wait 58", "openingad")));
        // After a free video buy and 88 seconds, the first call is still held back and the
        // immediately following call shows.
        host.Run("openingad", "shop", "freebuy 2", "wait 88");
        Assert.DoesNotContain("interstitial", Game.Printed(() => host.Run("openingad")));
        Assert.Contains("interstitial", Game.Printed(() => host.Run("openingad")));
    }

    [Fact]
    public void TheRatePromptNeedsASecondStartAndComesOnceASession()
    {
        Host host = Game.Saved(new string[0], ("maxMergedLevel", 4));
        host.Run("rateus");
        // Without gameOpenCount the first launch shows no prompt. The restart raises it.
        Assert.False(RateUs.instance.RateUsPanel.activeSelf);
        host = Game.Restart();
        // "later" hides the prompt for the rest of this session.
        host.Run("rateus", "rate later", "rateus");
        Assert.False(RateUs.instance.RateUsPanel.activeSelf);
        host = Game.Restart();
        host.Run("rateus", "rate no");
        Game.Restart().Run("rateus");
        Assert.False(RateUs.instance.RateUsPanel.activeSelf);
        PlayerPrefs.SetInt("maxMergedLevel", 3);
        PlayerPrefs.SetInt("isRate", 0);
        // Once answered "no", the prompt stays shut. Even with isRate reset, maxMergedLevel 3
        // keeps it shut.
        Game.Restart().Run("rateus");
        Assert.False(RateUs.instance.RateUsPanel.activeSelf);
    }

    [Fact]
    public void OnlyTwoCarsComeFree()
    {
        Host host = Game.Saved(new string[0], ("maxMergedLevel", 7));
        BuyItem third = Array.Find(UnityEngine.Object.FindObjectsOfType<BuyItem>(), i => i.ID == 3);
        // Two free buys of car 3 go to slots 0 and 1. After that the item hides its free buy
        // image, and a third free buy places nothing.
        host.Run("shop", "freebuy 3", "shop", "freebuy 3", "shop", "wait 5");
        Assert.Equal((3, 3, 2), (host.Car(0), host.Car(1), GameManager.instance.numberOfFreeBoughtCar));
        Assert.False(third.freeBuyImage.gameObject.activeSelf);
        host.Run("freebuy 3");
        Assert.Equal(0, host.Car(2));
    }

    [Fact]
    public void TheSavedCarListAndUpgradeLevelsReadBack()
    {
        Host host = Game.Saved(new[] { "0_0", "4_1", "2_0" }, ("maxMergedLevel", 6), ("MyMoney", "5000"));
        host.Run("shop", "shopbuy 2", "close", "pause");
        // The shop car fills the first empty slot, 0, and the list always has 20 "#"-separated
        // entries.
        Assert.Equal("2_0#4_1#2_0" + string.Concat(Enumerable.Repeat("#0_0", 17)), GameManager.instance.MyCarListString);
        Assert.StartsWith("2_1_1_", FormulaManager.instance.DirectBuyBaseUpgradeLevelString);
        host = Game.Restart();
        // The shop purchase's upgrade step is restored at launch, raising car 2's price from 1901
        // to 2234, and the "_1" car is back on the road.
        Assert.Equal((2234.0, 4, true), (FormulaManager.instance.getCarBuyValue(2), host.Car(1), host.scene.slots[1].carInfo.onRoad));
    }

    [Fact]
    public void MoneyTextsUseSymbolsFromAThousandOn()
    {
        var texts = new[] { 0.0, 25, 999.9, 5350, 56_700_000, 1.5e15 }.Select(v => v.ToSymbol());
        // Values are truncated, not rounded: 999.9 becomes "999". From a thousand on, a suffix is
        // used with up to two decimals. A false second argument drops the decimals: 5350 becomes
        // "5K".
        Assert.Equal(new[] { "0", "25", "999", "5.35K", "56.7M", "1.5aa" }, texts);
        Assert.Equal("5K", Extensions.ToSymbol(5350, false));
    }
}
