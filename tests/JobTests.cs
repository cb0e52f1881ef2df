/*
 * Checks each job of the idle car merging game end to end: every test builds a new scene through
 * Game.Start, Game.Saved or Game.Restart, drives it with text commands through host.Run, and
 * asserts on money, slot car ids, UI texts and what was printed. Game.Start and Game.Saved clear
 * PlayerPrefs first, so a test sees only the prefs it passes. Game.Restart keeps them, which is
 * how the quit, rate and package tests carry saved state into a second launch. The managers are
 * reached through static instance fields, and the assembly turns off test parallelization, so
 * tests never share a live scene.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>One short test for each job in DESIGN.md, through the example's scene and commands.</summary>
public class JobTests
{
    /// <summary>
    /// Read anew on every use, so after a second start within one test it gives whatever
    /// UIManager.instance is at that moment.
    /// </summary>
    UIManager ui => UIManager.instance;

    [Fact]
    public void Job01_StartsFreshWithTheTutorial()
    {
        // A fresh launch with no prefs: the checks below give 1000 money, a basic price of 100,
        // level 1 with an empty bar, 0 of 1 road places, four active slots and the tutorial finger
        // showing.
        Host host = Game.Start();
        Assert.Equal(1000, Game.Money);
        Assert.Equal("100", ui.newBasicCarBuyText.text);
        Assert.Equal(("1", 0f, "0", "1"), (ui.levelValueText.text, ui.levelProgressBarImage.fillAmount, ui.onRoadText.text, ui.onRoadAllowedText.text));
        Assert.Equal(4, host.scene.slots.FindAll(s => s.gameObject.activeSelf).Count);
        Assert.True(GameManager.instance.isInTutorial && ui.firstStep_FingerImage.gameObject.activeSelf);
    }

    [Fact]
    public void Job02_BuyingPaysThePriceAndRaisesIt()
    {
        Host host = Game.Saved(new string[0]);
        host.Run("buy");
        // The first purchase costs 100, puts car id 1 in the first empty slot, 0, and raises the
        // price text to 107.
        Assert.Equal((900.0, 1, "107"), (Game.Money, host.Car(0), ui.newBasicCarBuyText.text));
        host.Run("buy", "buy", "buy", "buy");
        // Five buys but only four charges (1000 - 445 = 555): level 1 has four active slots, and
        // the test expects the fifth buy, which finds no empty slot, to cost nothing.
        Assert.Equal(1000 - 100 - 107 - 115 - 123, Game.Money);
        Assert.Equal(4, host.scene.slots.FindAll(s => s.carInfo.id == 1).Count);

        // MyMoney is saved as a string. With 99 the 100 price is out of reach, so the buy is
        // refused and the button takes the disabled color.
        host = Game.Saved(new string[0], ("MyMoney", "99"));
        host.Run("buy");
        Assert.Equal((99.0, 0), (Game.Money, host.Car(0)));
        Assert.Equal(ui.disableColor, ui.newBasicCarBuyImage.color);
    }

    [Fact]
    public void Job03_MovesACarToAnEmptySlot()
    {
        Host host = Game.Saved(new[] { "1_0" });
        // The test pauses before reading MyCarListString, and the moved car shows as the third
        // "#"-separated entry.
        host.Run("drag 0 2", "pause");
        Assert.Equal((0, 1), (host.Car(0), host.Car(2)));
        Assert.StartsWith("0_0#0_0#1_0#", GameManager.instance.MyCarListString);
    }

    [Fact]
    public void Job04_MergesEqualCarsOnly()
    {
        // Slot 2's car 1 onto slot 1's car 1 makes one car 2 in slot 1, empties slot 2 and adds
        // one to the level progress.
        Host host = Game.Saved(new[] { "3_0", "1_0", "1_0" });
        host.Run("drag 2 1");
        Assert.Equal((2, 0, 1), (host.Car(1), host.Car(2), GameManager.instance.LevelCurrentValue));
        Assert.True(host.scene.newCarPopup.activeSelf);
        Assert.Equal("car 2", ui.newCar.sprite.name);
        // Car 2 onto car 3 is unequal, so both cars are expected to stay where they were.
        host.Run("drag 1 0", "pause");
        Assert.Equal((3, 2), (host.Car(0), host.Car(1)));
        Assert.StartsWith("3_0#2_0#0_0#", GameManager.instance.MyCarListString);
    }

    [Fact]
    public void Job05_LevelsUpAtTheTarget()
    {
        // The saved progress of 4 plus this one merge reaches level 1's target. The checks below
        // expect the level to become 2, the progress to go back to 0, the active slots to grow
        // from 4 to 5 and the road allowance to go from 1 to 2.
        Host host = Game.Saved(new[] { "1_0", "1_0" }, ("LevelCurrentValue", 4));
        host.Run("drag 1 0");
        Assert.Equal((2, 0), (GameManager.instance.Level, GameManager.instance.LevelCurrentValue));
        Assert.Equal("LEVEL 2", ui.newLevelTxt.text);
        Assert.True(host.scene.levelPopup.activeSelf);
        Assert.Equal(5, host.scene.slots.FindAll(s => s.gameObject.activeSelf).Count);
        Assert.Equal("2", ui.onRoadAllowedText.text);
    }

    [Fact]
    public void Job06_SendsACarToTheRoadWhileThereIsRoom()
    {
        Host host = Game.Saved(new[] { "1_0", "1_0" });
        // At level 1 the road takes one car, so the second drag is refused and that car stays
        // parked with its park renderer on.
        host.Run("drag 0 road", "drag 1 road");
        Assert.True(host.scene.slots[0].carInfo.onRoad);
        Assert.False(host.scene.slots[1].carInfo.onRoad);
        Assert.True(host.scene.slots[1].onParkRenderer.enabled);
        Assert.Equal("1", ui.onRoadText.text);
        Assert.Single(Array.FindAll(UnityEngine.Object.FindObjectsOfType<IdleCar>(), c => c.onRoad));
    }

    [Fact]
    public void Job07_EachLapPays()
    {
        Host host = Game.Saved(new[] { "2_0" });
        // The test expects 50 as soon as the car is sent (1000 to 1050), and another 50 within six
        // seconds.
        host.Run("drag 0 road");
        Assert.Equal(1050, Game.Money);
        Assert.True(ui.goldParticles[0].isPlaying);
        host.Run("wait 6");
        Assert.Equal(1100, Game.Money);
        // 1100 is shown in symbol form, as RuleTests checks for values from a thousand on.
        Assert.Equal("1.1K", ui.moneyText.text);
    }

    [Fact]
    public void Job08_TappingCallsARoadCarBack()
    {
        // The "_1" suffix saves the car as on the road, so it starts driving at launch.
        Host host = Game.Saved(new[] { "1_1" });
        Assert.True(host.scene.slots[0].carInfo.onRoad);
        host.Run("tap 0");
        Assert.Equal((1, false, "0"), (host.Car(0), host.scene.slots[0].carInfo.onRoad, ui.onRoadText.text));
        // Calling the car back must leave no IdleCar on the road or still tied to a grid item.
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<IdleCar>(), c => c.onRoad || c.ownerGridItem != null);
    }

    [Fact]
    public void Job09_SellingPaysAndStepsThePriceBack()
    {
        // Selling car 3 at BaseUpgradeLevel 3 pays 161 (1000 to 1161), empties the slot and drops
        // the basic price text to 107, the price Job02 shows after one purchase.
        Host host = Game.Saved(new[] { "3_0" }, ("BaseUpgradeLevel", 3));
        host.Run("drag 0 trash");
        Assert.Equal((1161.0, 0, "107"), (Game.Money, host.Car(0), ui.newBasicCarBuyText.text));
    }

    [Fact]
    public void Job10_TheShopSellsUnlockedCars()
    {
        Host host = Game.Saved(new[] { "1_0" }, ("maxMergedLevel", 6), ("MyMoney", "10000"));
        // While the shop is open, a drag to the road is expected to do nothing.
        host.Run("shop", "drag 0 road");
        Assert.False(host.scene.slots[0].carInfo.onRoad);
        host.Run("shopbuy 2", "shopbuy 3");
        // Shop item 2 costs 1901 (RuleTests gets the same from getCarBuyValue(2)) and goes to the
        // first empty slot, 1. Item 3 is expected to stay unbought at maxMergedLevel 6, so slot 2
        // stays empty and only 1901 is spent.
        Assert.Equal((2, 0, 10000.0 - 1901), (host.Car(1), host.Car(2), Game.Money));
        BuyItem second = Array.Find(UnityEngine.Object.FindObjectsOfType<BuyItem>(), i => i.ID == 2);
        BuyItem third = Array.Find(UnityEngine.Object.FindObjectsOfType<BuyItem>(), i => i.ID == 3);
        Assert.Equal(("2K", ""), (second.coinCountTxt.text, third.coinCountTxt.text));
        host.Run("close", "drag 0 road");
        Assert.True(host.scene.slots[0].carInfo.onRoad);
    }

    [Fact]
    public void Job11_AVideoGivesAFreeCarWhenASlotIsFree()
    {
        Host host = Game.Saved(new[] { "1_0" }, ("maxMergedLevel", 6));
        // A free video buy places car 2 in slot 1 without touching the money, counts one free car
        // and closes the buy panel.
        host.Run("shop", "freebuy 2");
        Assert.Equal((2, 1000.0, 1), (host.Car(1), Game.Money, GameManager.instance.numberOfFreeBoughtCar));
        Assert.False(ui.buyCarPanel.activeSelf);

        // Four cars fill all four active slots, so the free buy must print no video and count
        // nothing.
        host = Game.Saved(new[] { "1_0", "1_0", "1_0", "1_0" }, ("maxMergedLevel", 6));
        string printed = Game.Printed(() => host.Run("shop", "freebuy 2"));
        Assert.DoesNotContain("video", printed);
        Assert.Equal(0, GameManager.instance.numberOfFreeBoughtCar);
    }

    [Fact]
    public void Job12_AVideoDoublesSpeedFor150Seconds()
    {
        Host host = Game.Saved(new[] { "5_1" });
        var follower = UnityEngine.Object.FindObjectsOfType<Dreamteck.Splines.SplineFollower>();
        Func<float> speed = () => Array.Find(follower, f => f.gameObject.activeInHierarchy).followSpeed;
        // Car 5 on the road earns 85 a lap and follows the spline at 5.25.
        Assert.Equal(("85", 5.25f), (ui.perRoundEarningText.text, speed()));
        // The first speed command is expected to change nothing: earnings and speed stay the same
        // and the speed button is still shown five seconds later.
        host.Run("skip", "speed", "wait 5");
        Assert.Equal(("85", 5.25f, true), (ui.perRoundEarningText.text, speed(), host.scene.speedButton.activeSelf));
        host.Run("speed");
        // Doubled: 5.25 becomes 10.5. The text shows a truncated value, and 85 becomes 171 rather
        // than 170, so the underlying earning lies between 85.5 and 86. The timer starts from 150
        // seconds and already reads 2:29.
        Assert.Equal(("171", 10.5f, "2:29"), (ui.perRoundEarningText.text, speed(), ui.timerTxt.text));
        host.Run("wait 149");
        // Five seconds of the boost were used up before this wait, so 149 more seconds is past its
        // end: earnings, speed and timer go back.
        Assert.Equal(("85", 5.25f, false), (ui.perRoundEarningText.text, speed(), ui.timerGo.activeSelf));
    }

    [Fact]
    public void Job13_TheIdlePrizeIsShownAndCollected()
    {
        string twoHoursAgo = DateTime.Now.AddHours(-2).ToString();
        // Two hours offline is 7200 seconds, the time factor in the expected prize below.
        Host host = Game.Saved(new[] { "1_1" }, ("LastOpenDate", twoHoursAgo));
        double prize = GameManager.instance.IdlePrizeMoney;
        Assert.Equal(Math.Truncate(2.05 * Math.Exp(0.7463) * 7200 / 10), prize, 0);
        // The collect button starts disabled, so the first collect does nothing and the second,
        // one second later, pays.
        Assert.False(ui.collectButton.interactable);
        double before = Game.Money;
        host.Run("collect", "wait 1", "collect");
        // Laps driven while the test waits add up to 50 on top of the prize.
        Assert.InRange(Game.Money - before - prize, 0, 50);
        Assert.False(ui.rewardPanel.activeSelf);

        // LastOpenDate is rewritten between pause and resume, so each resume sees two hours
        // offline. After the speed command the first resume is expected to show no reward panel,
        // and only the later pause and resume brings it back.
        host.Run("speed", "pause");
        PlayerPrefs.SetString("LastOpenDate", twoHoursAgo);
        host.Run("resume");
        Assert.False(ui.rewardPanel.activeSelf);
        host.Run("pause");
        PlayerPrefs.SetString("LastOpenDate", twoHoursAgo);
        host.Run("resume", "wait 1");
        before = Game.Money;
        host.Run("collect2x");
        Assert.InRange(Game.Money - before - 2 * prize, 0, 25);
    }

    [Fact]
    public void Job14_BannerInterstitialsAndTestSuite()
    {
        Host host = null;
        // Saving Level 4 is enough for the banner to print at launch.
        Assert.Contains("ads: banner shown at bottom", Game.Printed(() => host = Game.Saved(new string[0], ("Level", 4))));
        Assert.Contains("interstitial shown", Game.Printed(() => host.Run("levelad")));
        // An opening interstitial straight after a level interstitial is held back, and after a 60
        // second wait it shows.
        Assert.DoesNotContain("interstitial shown", Game.Printed(() => host.Run("openingad")));
        Assert.Contains("interstitial shown", Game.Printed(() => host.Run("wait 60", "openingad")));
        Assert.Contains("mediation test suite", Game.Printed(() => host.Run("testsuite")));
    }

    [Fact]
    public void Job15_TheRatePromptOpensTheStorePageOnYes()
    {
        // A gameOpenCount of 1 with maxMergedLevel 4 makes the prompt open on this launch.
        // RuleTests shows it staying shut without the count.
        Host host = Game.Saved(new string[0], ("maxMergedLevel", 4), ("gameOpenCount", 1));
        host.Run("rateus");
        Assert.True(RateUs.instance.RateUsPanel.activeSelf);
        Assert.Contains("open url: https://play.google.com/store/apps/details", Game.Printed(() => host.Run("rate yes")));
        Assert.False(RateUs.instance.RateUsPanel.activeSelf);
        // After a yes answer, the prompt no longer opens on a later launch.
        Game.Restart().Run("rateus");
        Assert.False(RateUs.instance.RateUsPanel.activeSelf);
    }

    [Fact]
    public void Job16_QuittingSavesAndTheNextStartRestores()
    {
        Host host = Game.Saved(new[] { "2_0", "1_0" }, ("Level", 3));
        // Level 3 gives six active slots. The buy puts a car 1 in slot 2, and quit saves what the
        // restart then reads back.
        host.Run("buy", "drag 0 road", "quit");
        double money = Game.Money;
        host = Game.Restart();
        Assert.Equal((money, 2, 1, 1), (Game.Money, host.Car(0), host.Car(1), host.Car(2)));
        Assert.Equal(("3", "1", 6), (ui.levelValueText.text, ui.onRoadText.text, host.scene.slots.FindAll(s => s.gameObject.activeSelf).Count));
        IdleCar car = Array.Find(UnityEngine.Object.FindObjectsOfType<IdleCar>(), c => c.onRoad);
        Vector3 before = car.transform.position;
        // The restored road car must actually move, so the restore starts it driving, not just
        // flags it.
        host.Run("wait 0.5");
        Assert.NotEqual(before, car.transform.position);
    }

    [Fact]
    public void Job17_TheTutorialLeadsFromBuyingToCallingBack()
    {
        Host host = Game.Start();
        GameObject finger = ui.firstStep_FingerImage.gameObject;
        // Two buys fill slots 0 and 1, and the tutorial then hides the buy button so that the next
        // step is a merge.
        host.Run("buy", "buy");
        Assert.False(ui.newBasicCarBuyImage.gameObject.activeSelf);
        Assert.True(finger.activeSelf);
        host.Run("drag 1 0", "drag 0 road");
        Assert.True(host.scene.slots[0].carInfo.onRoad);
        // After a lap the finger moves to half a unit below slot 0, prompting the tap that calls
        // the car back.
        host.Run("wait 6");
        Assert.True(finger.activeSelf);
        Assert.Equal(host.scene.slots[0].transform.position + new Vector3(0, -.5f, 0), finger.transform.position);
        host.Run("tap 0");
        Assert.False(GameManager.instance.isInTutorial || finger.activeSelf);
        Assert.True(ui.newBasicCarBuyImage.gameObject.activeSelf && host.scene.trash.activeSelf);
        // Ending the tutorial saves the completion flag that Game.Saved sets directly.
        Assert.Equal(1, PlayerPrefs.GetInt("isTutorialCompleted"));
    }

    [Fact]
    public void Job18_AnalyticsGoToBothServicesOnce()
    {
        Host host = Game.Saved(new[] { "1_0" });
        // The saved car 1 plus the bought one merge into car 2, which goes to the road. Each
        // first-time event must reach both Facebook and GameAnalytics.
        string first = Game.Printed(() => host.Run("buy", "drag 1 0", "drag 0 road", "speed"));
        foreach (string name in new[] { "First Car Purchased", "First Car Merge", "First Car To Road" })
        {
            Assert.Contains("facebook: event " + name, first);
            Assert.Contains("gameanalytics: event " + name, first);
        }
        Assert.Contains("gameanalytics: event AchievedCarLevel:2", first);
        Assert.Contains("gameanalytics: event NumberOf2xWatchBeforeLevel6", first);
        // A second round of the same actions must print no "First Car" event.
        string again = Game.Printed(() => host.Run("tap 0", "buy", "buy", "drag 2 1", "drag 1 road"));
        Assert.DoesNotContain("First Car", again);
    }

    [Fact]
    public void Job19_AnotherPackageIdDestroysTheScriptsAndQuits()
    {
        Host host = Game.Start();
        Assert.False(host.quit);
        PlayerPrefs.DeleteAll();
        // Another package id must request a quit and deactivate the scripts object.
        host = Game.Restart("com.other.build");
        Assert.True(host.quit && Application.quitRequested);
        Assert.False(host.scene.scripts.activeInHierarchy);
    }

    [Fact]
    public void Job20_DebugKeysAddMoneyAndSendATestCar()
    {
        Host host = Game.Saved(new string[0]);
        // The debug key adds 50000 (1000 to 51000).
        host.Run("key m");
        Assert.Equal(51000, Game.Money);
        host.Run("key a");
        GameObject car = Array.Find(UnityEngine.Object.FindObjectsOfType<SpriteRenderer>(), r => r.gameObject.name == "test car(Clone)").gameObject;
        Vector3 before = car.transform.position;
        host.Run("wait 0.5");
        Assert.NotEqual(before, car.transform.position);
        // Once removed from the path, the test car must stop moving.
        PathManager.instance.RemoveCar(car);
        before = car.transform.position;
        host.Run("wait 0.5");
        Assert.Equal(before, car.transform.position);
    }

    [Fact]
    public void Job21_FacebookActivatesOnStartAndResume()
    {
        Host host = null;
        Assert.Contains("facebook: app activated", Game.Printed(() => host = Game.Saved(new string[0])));
        // Activation is printed on launch and on resume, not on pause.
        Assert.DoesNotContain("facebook: app activated", Game.Printed(() => host.Run("pause")));
        Assert.Contains("facebook: app activated", Game.Printed(() => host.Run("resume")));
        // Path point 13 is expected at x 2.5, y 5.2.
        Vector3 point = NewPathManager.instance.getPositionByIndex(13);
        Assert.Equal((2.5f, 5.2f), (point.x, point.y));
    }
}
