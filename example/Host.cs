/*
 * Drives the game from typed text and reports on it as text. Run lowercases and splits a command,
 * then turns it into a simulated click, drag, key press or direct game call. It then tops up the
 * frames run so that most commands take 60 frames, one simulated second. Frames advances the
 * engine through FrameRunner and stops once quit is set; Quit sets it after broadcasting the quit
 * message and saving preferences. Screen and Near read the objects that Scene built and
 * UIManager.instance, so a scene must be built before they are called.
 */
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// The engine host's part: turns typed commands into mouse, key and button input, runs frames of
/// 1/60 s, and prints what the screen shows.
/// </summary>
public class Host
{
    /// <summary>
    /// Run pads each timed command to 60 of these frames, so 60 frames stand for one second of game
    /// time.
    /// </summary>
    public const float FrameTime = 1f / 60;
    public readonly Scene scene;
    /// <summary>
    /// Set only by Quit; once true, Frames runs nothing more and the program's read loop ends.
    /// </summary>
    public bool quit;

    public Host(Scene scene)
    {
        this.scene = scene;
    }

    /// <summary>Runs one command and then frames until a second has passed; returns the host's note.</summary>
    public string Run(string line)
    {
        // For example, "  Drag 3 Road" becomes ["drag", "3", "road"]; a blank line gives an empty
        // array, which reaches the default case as an unknown command.
        string[] words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        UIManager ui = UIManager.instance;
        // Counts the frames the command itself ran, so the padding after the switch tops the total
        // up to 60.
        int frames = 0;
        // An empty note means nothing is printed, since the program writes only notes that are not
        // empty.
        string note = string.Empty;
        try
        {
            switch (words.Length == 0 ? string.Empty : words[0])
            {
                case "buy":
                    note = Press(ui.newBasicCarBuyImage.gameObject, "buy", GameManager.instance.addNewCar);
                    break;
                case "drag":
                    // With 10 steps the drag runs 12 frames: a press, ten moves and a release.
                    frames = Drag(Place(words[1]), Place(words[2]), 10);
                    break;
                case "tap":
                    // Zero steps gives a press frame and a release frame at the same point, 2
                    // frames in all.
                    frames = Drag(Place(words[1]), Place(words[1]), 0);
                    break;
                case "wait":
                    // "wait 2.5" runs 150 frames; it returns at once, so no one-second padding
                    // follows.
                    Frames((int)Math.Round(double.Parse(words[1]) * 60));
                    return note;
                case "key":
                    // The parse ignores case because the command was lowercased, so "key escape"
                    // still finds KeyCode.Escape; the key is held for one frame.
                    KeyCode key = Enum.Parse<KeyCode>(words[1], true);
                    Input.SetKey(key, true);
                    frames = Frames(1);
                    Input.SetKey(key, false);
                    break;
                case "shop":
                    // Opening the shop sets the panel active directly, with no game handler in
                    // between.
                    note = Press(ui.buyCarOpenButton, "shop", () => ui.buyCarPanel.SetActive(true));
                    break;
                case "close":
                    note = Press(ui.buyCarPanel, "shop's close", ui.closeBuyCarPanel);
                    break;
                case "shopbuy":
                    // A missing or non-numeric ID, or an ID no shop item has, ends in an exception
                    // that the catch below turns into "cannot read the command".
                    BuyItem item = Item(words[1]);
                    note = Press(item.buyBtnImage.gameObject, "shop item's buy", item.clickedToBuy);
                    break;
                case "freebuy":
                    // Reuses the item variable declared in the shopbuy case, since every case of a
                    // switch shares one scope.
                    item = Item(words[1]);
                    note = Press(item.freeBuyImage.gameObject, "shop item's free", item.tryToFreeBuy);
                    break;
                case "speed":
                    note = Press(scene.speedButton, "2x speed", adController.current.ShowIncentivizedAd2XSpeed);
                    break;
                case "skip":
                    // The ad stub reads this flag on its next Show and reports an incomplete
                    // result instead of a complete one.
                    Heyzap.HZIncentivizedAd.closeNextBeforeEnd = true;
                    note = "the next rewarded video will be closed before its end";
                    break;
                case "collect":
                    // A collect button that is not interactable is never pressed; the note says so
                    // instead.
                    note = ui.collectButton.interactable ? Press(ui.collectButton.gameObject, "collect", () => ui.collectPrize(1)) : "the collect button is not ready: nothing happens";
                    break;
                case "collect2x":
                    note = Press(scene.rewardButton, "collect 2x", adController.current.ShowIncentivizedAd2XReward);
                    break;
                case "ok":
                    // Both popups are closed either way; the note is empty only when at least one
                    // was open.
                    note = scene.levelPopup.activeSelf || scene.newCarPopup.activeSelf ? string.Empty : "no popup is open";
                    scene.levelPopup.SetActive(false);
                    scene.newCarPopup.SetActive(false);
                    break;
                case "levelad":
                    GameManager.instance.showAdAfterLevelUp();
                    break;
                case "rateus":
                    GameManager.instance.showRateUs();
                    break;
                case "openingad":
                    adController.current.showAdForOpeningPanel();
                    break;
                case "testsuite":
                    adController.current.TestHeyzap();
                    break;
                case "rate":
                    // IndexOf maps no, later and yes to -1, 0 and 1; any other word gives -2,
                    // which is caught by the next line's check.
                    int answer = Array.IndexOf(new[] { "no", "later", "yes" }, words[1]) - 1;
                    note = answer < -1 ? "rate takes yes, no or later" : Press(RateUs.instance.androidPopUp, "rate " + words[1], () => RateUs.instance.OnRatePopUpClose(answer));
                    break;
                case "pause":
                    // Mirrors the engine pausing: every script hears OnApplicationPause(true), and
                    // then preferences are saved.
                    FrameRunner.Broadcast("OnApplicationPause", true);
                    PlayerPrefs.Save();
                    break;
                case "resume":
                    FrameRunner.Broadcast("OnApplicationPause", false);
                    break;
                case "quit":
                    // Quitting returns before the padding, so no frames run after the quit.
                    Quit();
                    return note;
                default:
                    // Unknown commands return before the padding and take no game time.
                    return "unknown command: " + line;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            // Only these three exception types are caught; any other exception a command throws
            // goes to the caller.
            return "cannot read the command: " + line;
        }
        // For example, a drag has already run 12 frames, so 48 more follow; "buy" has run none, so
        // all 60 run here.
        Frames(60 - frames);
        return note;
    }

    /// <summary>Runs frames unless the application has quit; returns how many ran.</summary>
    public int Frames(int count)
    {
        for (int i = 0; i < count && !quit; i++)
        {
            FrameRunner.RunFrame(FrameTime);
            // If a script asks to quit during a frame, Quit runs and the loop ends at its next
            // check of quit.
            if (Application.quitRequested)
            {
                Console.WriteLine("the application quit");
                Quit();
            }
        }
        return count;
    }

    public void Quit()
    {
        // The broadcast comes before Save, so any preferences that scripts write as they quit are
        // also saved.
        FrameRunner.Broadcast("OnApplicationQuit");
        PlayerPrefs.Save();
        quit = true;
    }

    string Press(GameObject button, string name, Action click)
    {
        // activeInHierarchy is false if the button or any parent is inactive; then click is never
        // called.
        if (!button.activeInHierarchy)
        {
            return "the " + name + " button is hidden: nothing happens";
        }
        click();
        return string.Empty;
    }

    /// <summary>Presses at one point, moves over some frames with the button held, releases at the other.</summary>
    int Drag(Vector3 from, Vector3 to, int steps)
    {
        Pointer(from, true);
        Frames(1);
        for (int i = 1; i <= steps; i++)
        {
            // The fraction i/steps runs from 0.1 to 1 when there are 10 steps; with zero steps the
            // loop never runs, so there is no division by zero.
            Pointer(Vector3.Lerp(from, to, i / (float)steps), true);
            Frames(1);
        }
        Pointer(to, false);
        Frames(1);
        return steps + 2;
    }

    void Pointer(Vector3 world, bool held)
    {
        // With the camera at (0, 0, -10), as Scene places it, the world point (1.35, 0.5, 0) gives
        // (1.35, 0.5, 10).
        Input.mousePosition = world - scene.camera.position;
        Input.SetMouseButton(held);
    }

    Vector3 Place(string word)
    {
        switch (word)
        {
            case "road": return scene.arrows.transform.position;
            case "trash": return scene.trash.transform.position;
            case "none": return new Vector3(1f, 3.5f);
            // A word that is not a number throws FormatException; an index past the list throws
            // ArgumentOutOfRangeException, which is an ArgumentException, so Run catches both.
            default: return scene.slots[int.Parse(word)].transform.position;
        }
    }

    static BuyItem Item(string word)
    {
        foreach (BuyItem item in UnityEngine.Object.FindObjectsOfType<BuyItem>())
        {
            // The first item found with that ID is returned.
            if (item.ID == int.Parse(word))
            {
                return item;
            }
        }
        throw new ArgumentException("no such shop item");
    }

    /// <summary>What the screen shows: labels, slots, road, buttons, popups and panels.</summary>
    public string Screen()
    {
        UIManager ui = UIManager.instance;
        var screen = new StringBuilder();
        // P0 shows the bar's fill amount as a whole percentage, so 0.25 shows as 25 percent.
        screen.AppendLine($"money {ui.moneyText.text} | {ui.perRoundEarningText.text} a second | road {ui.onRoadText.text}/{ui.onRoadAllowedText.text} | level {ui.levelValueText.text} ({GameManager.instance.LevelCurrentValue}/{FormulaManager.instance.getCompleteValueForLevel()}, bar {ui.levelProgressBarImage.fillAmount:P0})");
        screen.AppendLine(ui.newBasicCarBuyImage.gameObject.activeInHierarchy ? $"buy {ui.newBasicCarBuyText.text} ({Shade(ui.newBasicCarBuyImage)})" : "buy button hidden");
        screen.Append("slots:");
        // Inactive slots are skipped but each shown slot keeps its list index k, which matches the
        // numbers that drag and tap take.
        for (int k = 0; k < scene.slots.Count; k++)
        {
            GridItem slot = scene.slots[k];
            if (slot.gameObject.activeSelf)
            {
                // A park sprite wins over a road sprite; a slot with neither enabled is shown as
                // empty.
                string car = slot.onParkRenderer.enabled ? slot.onParkRenderer.sprite.name : slot.onRaoadRenderer.enabled ? slot.onRaoadRenderer.sprite.name + " on road" : "empty";
                screen.Append($" [{k}] {car} |");
            }
        }
        screen.AppendLine();
        foreach (IdleCar car in UnityEngine.Object.FindObjectsOfType<IdleCar>())
        {
            if (car.onRoad)
            {
                screen.AppendLine($"road: {car.GetComponent<SpriteRenderer>().sprite.name} at {(Vector2)car.transform.position}");
            }
        }
        foreach (SpriteRenderer car in UnityEngine.Object.FindObjectsOfType<SpriteRenderer>())
        {
            // Matches only copies of the scene's "test car" prefab by the name that a copy
            // carries.
            if (car.gameObject.name == "test car(Clone)")
            {
                screen.AppendLine($"test car at {(Vector2)car.transform.position}");
            }
        }
        if (ui.timerGo.activeInHierarchy)
        {
            screen.AppendLine("2x speed " + ui.timerTxt.text);
        }
        screen.Append("buttons:");
        foreach (var (button, name) in new[] { (ui.newBasicCarBuyImage.gameObject, "buy"), (scene.speedButton, "speed"), (ui.buyCarOpenButton, "shop"), (scene.trash, "trash") })
        {
            // Only visible buttons are named; hidden ones add nothing.
            screen.Append(button.activeInHierarchy ? " " + name : string.Empty);
        }
        screen.AppendLine();
        if (scene.levelPopup.activeSelf)
        {
            screen.AppendLine("popup: " + ui.newLevelTxt.text + (ui.pistImageInNewLevelPanel.gameObject.activeSelf ? ", more road room" : string.Empty) + ", one more slot [ok]");
        }
        if (scene.newCarPopup.activeSelf)
        {
            screen.AppendLine("popup: new car " + ui.newCar.sprite.name + " [ok]");
        }
        if (ui.rewardPanel.activeSelf)
        {
            screen.AppendLine($"reward: {ui.rewardText.text} [collect{(ui.collectButton.interactable ? string.Empty : " not ready")}]" + (scene.rewardButton.activeSelf ? " [collect2x]" : string.Empty));
        }
        if (RateUs.instance.RateUsPanel.activeSelf)
        {
            RateUs rate = RateUs.instance;
            screen.AppendLine($"rate prompt: {rate.androidTitle.text} {rate.androidBody.text} [{rate.androidYes.text}] [{rate.androidNo.text}] [{rate.androidLater.text}]");
        }
        if (ui.buyCarPanel.activeSelf)
        {
            screen.AppendLine("shop, money " + ui.carBuyCurrentGoldText.text + ":");
            // Active items with empty price text are collected here and printed on one line after
            // the priced items.
            string locked = string.Empty;
            foreach (BuyItem item in UnityEngine.Object.FindObjectsOfType<BuyItem>())
            {
                if (item.gameObject.activeInHierarchy && item.coinCountTxt.text == string.Empty)
                {
                    locked += " " + item.ID;
                }
                else if (item.gameObject.activeInHierarchy)
                {
                    screen.AppendLine($"  {item.ID}: {item.carImgBig.sprite.name} {item.coinCountTxt.text} ({Shade(item.buyBtnImage)})" + (item.freeBuyImage.gameObject.activeSelf ? " [free]" : string.Empty));
                }
            }
            // This line is printed even when no item is locked.
            screen.AppendLine("  locked, no price:" + locked);
        }
        if (ui.firstStep_FingerImage.gameObject.activeInHierarchy)
        {
            screen.AppendLine("tutorial finger at " + (Vector2)ui.firstStep_FingerImage.transform.position + " near " + Near(ui.firstStep_FingerImage.transform.position));
        }
        return screen.ToString();
    }

    /// <summary>
    /// Only an exact match with enableColor counts as enabled; every other colour reads as greyed.
    /// </summary>
    static string Shade(UnityEngine.UI.Image image) => image.color.Equals(UIManager.instance.enableColor) ? "enabled" : "greyed";

    string Near(Vector3 point)
    {
        // The slot and road points are shifted half a unit down before distances are compared.
        Vector3 below = new Vector3(0, -.5f, 0);
        var places = new[] { (UIManager.instance.newBasicCarBuyImage.transform.position, "the buy button"), (scene.slots[0].transform.position + below, "slot 0"), (scene.slots[1].transform.position + below, "slot 1"), (scene.arrows.transform.position + below, "the road") };
        var nearest = places[0];
        foreach (var place in places)
        {
            // The strict comparison keeps the earlier place on a tie, so the buy button wins when
            // two places are equally close.
            nearest = Vector3.Distance(point, place.Item1) < Vector3.Distance(point, nearest.Item1) ? place : nearest;
        }
        return nearest.Item2;
    }
}
