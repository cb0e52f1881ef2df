/*
 * Runs one session of the parking game. Start rebuilds each slot's car from a '#'-separated
 * PlayerPrefs string of id_onRoad pairs, pays an idle prize for time spent away, restores the grid
 * and the cars on the road, and starts a half-second button check. Afterwards GridItem and IdleCar
 * call back here to buy, merge, sell, move and park cars, and each change is written into
 * myCarInfoList, whose index is the slot number. Money lives in a private field that changes at
 * once and only animates on screen; saveLastState writes it, the car list and FormulaManager's
 * levels back on pause and quit.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{

    /// <summary>
    /// One entry per parking slot, in grid order; id 0 marks an empty slot, and the list position
    /// is the placeNo that grid items and saved data refer to.
    /// </summary>
    private List<CarInfo> myCarInfoList;

    /// <summary>
    /// Cars currently on the road; compared against min(Level, 10) to decide whether another car
    /// may leave the park.
    /// </summary>
    private int numberOfCarOnRoad = 0;
    /// <summary>
    /// Set only at the end of Start; until then saving and resume handling return at once, so a
    /// pause during loading cannot overwrite saved data with an unfilled list.
    /// </summary>
    private bool isGameManagerInitialized = false;

    private float availabilityCheckTime;

    [HideInInspector]
    public int numberOfAllowedFreeBoughtCar = 2;
    [HideInInspector]
    public int numberOfFreeBoughtCar = 0;

    public static GameManager instance;

    [HideInInspector]
    public bool isInTutorial;

    public int Level
    {
        get
        {
            return PlayerPrefs.GetInt("Level", 1);
        }
        set
        {
            PlayerPrefs.SetInt("Level", value);
        }
    }

    public int LevelCurrentValue
    {
        get
        {
            return PlayerPrefs.GetInt("LevelCurrentValue", 0);
        }
        set
        {
            PlayerPrefs.SetInt("LevelCurrentValue", value);
        }
    }

    public double MyMoneyInMemory
    {
        get
        {
            // PlayerPrefs keeps the balance as a string; new players start with 1000, which Start
            // also uses to spot a fresh game.
            return double.Parse(PlayerPrefs.GetString("MyMoney", "1000"));
        }
        set
        {
            // Truncated so the stored string never carries a fraction.
            PlayerPrefs.SetString("MyMoney", Math.Truncate(value).ToString());
        }
    }

    public double IdlePrizeMoney
    {
        get
        {
            return double.Parse(PlayerPrefs.GetString("IdlePrizeMoney", "0"));
        }
        set
        {
            PlayerPrefs.SetString("IdlePrizeMoney", Math.Truncate(value).ToString());
        }
    }

    public string MyCarListString
    {
        get
        {
            return PlayerPrefs.GetString("MyCarListString", "0_0#0_0#0_0#0_0#0_0#0_0#0_0#0_0#0_0#0_0#0_0#0_0#0_0#0_0#0_0#0_0#0_0#0_0#0_0#0_0");
        }
        set
        {
            PlayerPrefs.SetString("MyCarListString", value);
        }
    }

    public List<GridItem> gridItems;

    public bool isComingFromVideoWatching = false;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        Application.targetFrameRate = 60;

        for (int i = 0; i < gridItems.Count; i++)
        {
            // Each grid item gets its list index as ID before any car data is loaded into it.
            gridItems[i].Init(i);
        }

        money = MyMoneyInMemory;

        myCarInfoList = new List<CarInfo>();

        // Entries are read by position, so entry i becomes slot i; a missing '_' part or a
        // non-number makes the parse throw.
        string[] myCarList = MyCarListString.Split('#');
        for (int i = 0; i < myCarList.Length; i++)
        {
            string ciString = myCarList[i];
            CarInfo ci = new CarInfo();
            string[] CarDatas = ciString.Split('_');
            ci.id = int.Parse(CarDatas[0]);
            ci.placeNo = i;
            ci.onRoad = (int.Parse(CarDatas[1]) == 1) ? true : false;

            if (ci.onRoad)
            {
                numberOfCarOnRoad++;
            }
            myCarInfoList.Add(ci);
        }


        //My Car List String must be corrected after numberOfOnRoad calculation for problems in previous versions.
        string correctedCarListString = string.Empty;
        foreach (CarInfo ci in myCarInfoList)
        {
            correctedCarListString = correctedCarListString + ci.id + "_" + ci.placeNo + "_" + ((ci.onRoad == true) ? 1 : 0) + '#';
        }
        correctedCarListString = correctedCarListString.Remove(correctedCarListString.Length - 1);


        StartCoroutine("PeriodicChecker");








        // Stays 0 when no close time has been saved, so a first run pays no time-based prize.
        double totalPassedSeconds = 0.0;

        Debug.Log(" $$$ LastOpenDate : " + LastOpenDate);
        Debug.Log(" $$$ Now : " + DateTime.Now);

        if (LastOpenDate != DateTime.MinValue)
        {
            DateTime localDate = DateTime.Now;
            totalPassedSeconds = (localDate - LastOpenDate).TotalSeconds;
        }

        totalPassedSeconds = Math.Max(totalPassedSeconds, 0.0);
        // Clamped to 0 to 3 days (259200 seconds): a negative gap counts as zero and long absences
        // pay at most three days.
        totalPassedSeconds = Math.Min(totalPassedSeconds, 3 * 24 * 60 * 60);
        Debug.Log(" $$$ totalPassedSeconds : " + totalPassedSeconds);

        if (totalPassedSeconds < 0.0)
        {
            IdlePrizeMoney = 0.0;
        }
        else
        {
            calculateAndArrangeIdlePrize(totalPassedSeconds);
        }


        // Prizes under 100 stay in IdlePrizeMoney but are not announced.
        if (IdlePrizeMoney >= 100.0)
        {
            UIManager.instance.showRewardPanel();
        }

        List<CarInfo> carListOnPark = new List<CarInfo>();
        List<CarInfo> carListOnRoad = new List<CarInfo>();

        // On-road cars count as parked cars too: every non-empty slot is loaded into the grid, and
        // the on-road ones also get a moving car.
        foreach (CarInfo ci in myCarInfoList)
        {
            if (ci.id > 0)
            {
                carListOnPark.Add(ci);
                if (ci.onRoad)
                {
                    carListOnRoad.Add(ci);
                }
            }
        }

        // Level 1 unlocks 4 slots, each further level one more.
        SetUpGameGridAndRoad(carListOnPark, Level + 3);


        foreach (CarInfo ci in carListOnRoad)
        {
            IdleCarManager.instance.AddIdleCar(gridItems[ci.placeNo], true);
        }

        UIManager.instance.updatePerSecondEarningValue(getOnRoadEarningPerSecond());
        UIManager.instance.updateLevelTextAndImage(Level, LevelCurrentValue, FormulaManager.instance.getCompleteValueForLevel());

        // Road capacity grows with the level but stops at 10 cars.
        int LevelDivider = Level;
        if (LevelDivider >= 10)
        {
            LevelDivider = 10;
        }

        UIManager.instance.updateOnRoadRatioTexts(numberOfCarOnRoad, LevelDivider);

        // Only a brand-new save enters the tutorial: no cars, untouched starting money and the
        // completion flag never set.
        if (carListOnPark.Count == 0 && money == 1000.0 && PlayerPrefs.GetInt("isTutorialCompleted", 0) == 0)
        {
            isInTutorial = true;
            UIManager.instance.moveToTutorialStep(1);
        }

        isGameManagerInitialized = true;
    }

    private IEnumerator PeriodicChecker()
    {
        // Counts down frame time so the buttons refresh about twice per second rather than every
        // frame.
        availabilityCheckTime = 0.5f;
        while (true)
        {
            availabilityCheckTime -= Time.deltaTime;

            if (availabilityCheckTime <= 0.0f)
            {
                availabilityCheckTime = 0.5f;
                CheckAllButtonsAvailability();
            }
            yield return new WaitForEndOfFrame();
        }
    }


    private void CheckAllButtonsAvailability()
    {
        // The basic car's price decides whether the new-car button is enabled.
        double minPriceForAdd = FormulaManager.instance.getCarBuyValue();

        bool makeEnabled = (money >= minPriceForAdd);
        UIManager.instance.enableDisableNewBasicCarImage(makeEnabled);

        UIManager.instance.updateBuyCarPanelStates();
    }

    public void mergeTwoCars(CarInfo car1, CarInfo car2)
    {
        //car1.id not null, because calling fonc should have checked car1.id != 0. No check again but who knows exception can be thrown?
        myCarInfoList[car1.placeNo].id = 0;
        myCarInfoList[car1.placeNo].onRoad = false;

        // car2 already carries the upgraded id from GridItem.UpgradeAfterMerge, so the target slot
        // stores the merged car while car1's slot becomes empty.
        myCarInfoList[car2.placeNo].id = car2.id;
        myCarInfoList[car2.placeNo].onRoad = car2.onRoad;

        // Each merge counts toward the level goal. Example: at level 1 the goal is 5, so the fifth
        // merge raises the level to 2, whose goal is ceil(4 * e^0.44) = 7.
        LevelCurrentValue++;


        // Computed before the level increase; the level-up UI update below asks for the new level's.
        int completeValueForLvl = FormulaManager.instance.getCompleteValueForLevel();
        UIManager.instance.updateLevelTextAndImage(Level, LevelCurrentValue, completeValueForLvl);

        if (LevelCurrentValue >= FormulaManager.instance.getCompleteValueForLevel())
        {
            Level++;
            LevelCurrentValue = 0;

            int LevelDivider = Level;
            if (LevelDivider > 10)
            {
                LevelDivider = 10;
            }
            UIManager.instance.updateOnRoadRatioTexts(numberOfCarOnRoad, LevelDivider);

            UIManager.instance.Invoke("showNewLevelPopup", 0.1f);
            UIManager.instance.updateLevelTextAndImage(Level, LevelCurrentValue, FormulaManager.instance.getCompleteValueForLevel());

            // Every level-up unlocks one more parking slot, up to 20.
            AddNewParkArea();

            AnalyticsController.instance.LogAchievedLevelEvent(Level);
        }

        if (isInTutorial)
        {
            UIManager.instance.moveToTutorialStep(3);
        }
        else
        {
            // Logged once per save: the flag is set right after the first merge outside the
            // tutorial.
            if (AnalyticsController.instance.IsACarMerged == 0)
            {
                AnalyticsController.instance.LogFirstMergePurchase();
                AnalyticsController.instance.IsACarMerged = 1;
            }
        }
    }

    public void showAdAfterLevelUp()
    {
        if (Level >= 4)
        {
            adController.current.showAd();
        }
    }

    public void showRateUs()
    {
        if (PlayerPrefs.GetInt("maxMergedLevel", 0) >= 4)
        {
            RateUs.instance.GameOver();
        }
    }

    public void sellCar(CarInfo carInfoToSell)
    {
        myCarInfoList[carInfoToSell.placeNo].id = 0;
        myCarInfoList[carInfoToSell.placeNo].onRoad = false;
        // The price uses the id carried by the argument, which is still set after its slot in the
        // list was cleared.
        double carSellPrice = FormulaManager.instance.getCarSellValue(carInfoToSell.id);

        // Any sale lowers the basic car's price by one step, undoing one purchase's increase.
        FormulaManager.instance.decreaseBaseUpgradeLevel();

        // money changes immediately; the coroutine only animates the displayed total.
        StartCoroutine(moneyIncrementer(carSellPrice));

        UIManager.instance.updateNewBasicCarBuyText(FormulaManager.instance.getCarBuyValue());

        UIManager.instance.updateBuyCarPanelStates();
    }

    public bool putCarOnRoad(CarInfo carInfoIn)
    {
        //Check if there is any available place on road, if so, put it.
        int LevelDivider = Level;
        if (LevelDivider > 10)
        {
            LevelDivider = 10;
        }

        // Example: at level 3 at most three cars may drive; a fourth request returns false and
        // GridItem.SetAsOnRoad puts the car back in the park.
        if (numberOfCarOnRoad < LevelDivider)
        {
            numberOfCarOnRoad++;

            carInfoIn.onRoad = true;
            // The list entry is updated too so the next save records the car as driving.
            myCarInfoList[carInfoIn.placeNo].id = carInfoIn.id;
            myCarInfoList[carInfoIn.placeNo].onRoad = carInfoIn.onRoad;

            //Car acceptance on the parent gride item is done there.


            UIManager.instance.updateOnRoadRatioTexts(numberOfCarOnRoad, LevelDivider);
            UIManager.instance.updatePerSecondEarningValue(getOnRoadEarningPerSecond());
            return true;
        }
        else
        {
            return false;
        }

    }

    public void takeCarFromRoad(CarInfo carInfoIn)
    {
        // Expects an earlier accepted putCarOnRoad for this car; no lower bound is checked.
        numberOfCarOnRoad--;
        carInfoIn.onRoad = false;
        myCarInfoList[carInfoIn.placeNo].id = carInfoIn.id;
        myCarInfoList[carInfoIn.placeNo].onRoad = carInfoIn.onRoad;

        int LevelDivider = Level;
        if (LevelDivider > 10)
        {
            LevelDivider = 10;
        }
        UIManager.instance.updateOnRoadRatioTexts(numberOfCarOnRoad, LevelDivider);
        UIManager.instance.updatePerSecondEarningValue(getOnRoadEarningPerSecond());
    }


    public double getOnRoadEarningPerSecond()
    {
        double retValue = 0.0;
        foreach (CarInfo ci in myCarInfoList)
        {
            if (ci.id != 0)
            {
                if (ci.onRoad)
                {
                    retValue += FormulaManager.instance.getCarPerSecondEarningValue(ci.id);
                }
            }


        }

        return retValue;
    }

    private void calculateAndArrangeIdlePrize(double totalPassedSeconds)
    {
        // Only a tenth of the live road income accrues while away. Example: one car of id 1 on the
        // road earns about 4.32 per second, so an hour away adds about 1555.
        double idlePrize = (getOnRoadEarningPerSecond() * totalPassedSeconds) / 10.0;

        // The held prize may not exceed 50 basic-car prices, 5000 at a basic price of 100.
        double maxIdlePrizeCanBeGiven = FormulaManager.instance.getCarBuyValue(1) * 50.0;

        Debug.Log(" $$$ maxIdlePrizeCanBeGiven : " + maxIdlePrizeCanBeGiven);

        if (idlePrize > maxIdlePrizeCanBeGiven || IdlePrizeMoney > maxIdlePrizeCanBeGiven || (IdlePrizeMoney + idlePrize) > maxIdlePrizeCanBeGiven)
        {
            IdlePrizeMoney = maxIdlePrizeCanBeGiven;
        }
        else
        {
            IdlePrizeMoney += idlePrize;
        }

        //Bu kisim kullaniciya minumum prize veriyor. Onlayn taraftaki para varmi? diye kontrol etmediginden bazen
        //o sinirdan cok fazla para verebilirdi.Paranin hangi sinirlar arasinda olmasi gerektigi kontrol ediyor simdi.
        if (idlePrize > 0.0)
        {
            // With any road income, a floor of one basic-car price per five minutes away applies,
            // at most 50 prices; an hour away at basic price 100 gives a floor of 1200, so the
            // 1555 above stands.
            double valueForMinRandomPrize = totalPassedSeconds / (5.0 * 60.0);
            valueForMinRandomPrize = Math.Min(valueForMinRandomPrize, 50.0);

            if (IdlePrizeMoney < FormulaManager.instance.getCarBuyValue(1) * valueForMinRandomPrize)
            {
                IdlePrizeMoney = FormulaManager.instance.getCarBuyValue(1) * valueForMinRandomPrize;
            }
        }

        IdlePrizeMoney = Math.Max(IdlePrizeMoney, 0.0);
        // Final clamp keeps the prize between 0 and the cap; the floor cannot exceed the cap since
        // both use a factor of at most 50.
        IdlePrizeMoney = Math.Min(IdlePrizeMoney, maxIdlePrizeCanBeGiven);



        Debug.Log(" $$$ IdlePrizeMoney : " + IdlePrizeMoney);
    }

    public void saveLastState()
    {
        if (!isGameManagerInitialized)
        {
            return;
        }

        // FormulaManager's levels are saved in the same call so prices and cars are written
        // together.
        FormulaManager.instance.saveLastState();

        MyMoneyInMemory = money;

        string stringListToSave = string.Empty;
        foreach (CarInfo ci in myCarInfoList)
        {
            // Only id and on-road flag are written; the slot number is the entry's position, which
            // Start reads back as placeNo.
            stringListToSave = stringListToSave + ci.id + "_" + ((ci.onRoad == true) ? 1 : 0) + '#';
        }
        stringListToSave = stringListToSave.Remove(stringListToSave.Length - 1);
        MyCarListString = stringListToSave;
    }

    void OnApplicationQuit()
    {
        saveLastState();
        // The close time is stamped after saving; Start measures idle time from it.
        LastOpenDate = DateTime.Now;
    }

    public DateTime LastOpenDate
    {
        get
        {
            DateTime lastDate = DateTime.MinValue;
            // Dates round-trip through ToString and TryParse with the current culture; an
            // unreadable value counts as never saved.
            if (DateTime.TryParse(PlayerPrefs.GetString("LastOpenDate", DateTime.MinValue.ToString()), out lastDate))
            {
                return lastDate;
            }
            else
            {
                return DateTime.MinValue;
            }
        }
        set
        {
            PlayerPrefs.SetString("LastOpenDate", value.ToString());
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!isGameManagerInitialized)
        {
            return;
        }

        if (pauseStatus)
        {
            // Going to background saves and stamps the time that the next resume measures from.
            saveLastState();
            LastOpenDate = DateTime.Now;
        }
        else
        {
            

            //To calculate idle prize when ad is shown, called from ad panel okbuttonclicked
            if (!isComingFromVideoWatching)
            {
                Debug.Log(" $$ Returning from Last State");

                DateTime lastDate = LastOpenDate;
                DateTime localDate = DateTime.Now;
                // LastOpenDate is normally stamped by the preceding pause; any gap is still
                // clamped to three days.
                double totalPassedSeconds = (localDate - lastDate).TotalSeconds;
                totalPassedSeconds = Math.Max(totalPassedSeconds, 0.0);
                totalPassedSeconds = Math.Min(totalPassedSeconds, 3 * 24 * 60 * 60);
                Debug.Log(" $$$ totalPassedSeconds : " + totalPassedSeconds);

                if (totalPassedSeconds < 0.0)
                {
                    IdlePrizeMoney = 0.0;
                }
                else
                {
                    calculateAndArrangeIdlePrize(totalPassedSeconds);
                }


                if (IdlePrizeMoney >= 100.0)
                {
                    UIManager.instance.showRewardPanel();
                }
            }

            // Reset on every resume so only the resume right after a video skips the prize.
            isComingFromVideoWatching = false;


        }
    }


    public bool isLastRewardCollected = false;

    private void SetUpGameGridAndRoad(List<CarInfo> infoList, int howManyParkAreUnlocked)
    {
        for (int i = 0; i < infoList.Count; i++)
        {
            gridItems[infoList[i].placeNo].LoadGrid(infoList[i]);
        }

        // At least 4 slots are unlocked whatever the level.
        if (howManyParkAreUnlocked < 4)
        {
            howManyParkAreUnlocked = 4;
        }

        GridManager.instance.SetRowItems(howManyParkAreUnlocked);

    }


    public bool IsThereEmptyParkAreaForNewCar()
    {
        for (int i = 0; i < gridItems.Count; i++)
        {
            // Inactive grid items are locked slots and never count as free.
            if (gridItems[i].gameObject.activeSelf)
            {
                if (gridItems[i].isEmpty)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void addNewCar()
    {
        putNewCarToEmptyParkingArea(1, false);
    }

    public void putNewCarToEmptyParkingArea(int newCarId, bool isFree)
    {
        double price = FormulaManager.instance.getCarBuyValue(newCarId);
        // Free cars skip the price check and the payment; otherwise nothing happens when money is
        // short.
        if (isFree || money >= price)
        {
            // Takes the first active empty slot in grid order; with none free, no money is taken
            // and only a log line is written.
            for (int i = 0; i < gridItems.Count; i++)
            {
                if (gridItems[i].gameObject.activeSelf)
                {
                    if (gridItems[i].isEmpty)
                    {
                        if (!isFree)
                        {
                            StartCoroutine(moneyIncrementer(-price));
                        }


                        // Reuses the slot's existing list entry so the list and the grid item
                        // describe the same car.
                        CarInfo ciToSet = myCarInfoList[i];
                        ciToSet.id = newCarId;
                        ciToSet.onRoad = false;
                        ciToSet.placeNo = gridItems[i].ID - 1;
                        gridItems[i].SetGridItem(ciToSet);


                        if (!isFree)
                        {
                            // Only paid purchases raise the upgrade level, so the price shown next
                            // is for the following purchase.
                            FormulaManager.instance.incrementBaseUpgradeLevel(newCarId);
                        }




                        UIManager.instance.updateNewBasicCarBuyText(FormulaManager.instance.getCarBuyValue());

                        CheckAllButtonsAvailability();

                        // The tutorial advances once a car lands beyond the first slot, which in a
                        // fresh game is the second car.
                        if (i > 0)
                        {
                            if (isInTutorial)
                            {
                                UIManager.instance.moveToTutorialStep(2);
                            }
                        }


                        // Tutorial and free cars are not logged; the first paid car is logged
                        // once, and each paid car above id 1 is logged by id.
                        if (!isInTutorial && !isFree)
                        {
                            if (AnalyticsController.instance.IsACarBought == 0)
                            {
                                AnalyticsController.instance.LogFirstCarPurchase();
                                AnalyticsController.instance.IsACarBought = 1;
                            }

                            if (newCarId > 1)
                            {
                                AnalyticsController.instance.LogBuyCarWatchedEvent(newCarId);
                            }
                        }

                        return;
                    }
                }
            }

            Debug.Log(" $$$ no empty place.");
        }
    }

    void Update()
    {
        if (Input.GetKey(KeyCode.M))
        {
            // Holding the M key adds 50000 every frame.
            incrementMoneyWithAnimation(50000);
        }
    }

    public void AddNewParkArea()
    {
        int activeGridItemsCount = 0;
        for (int i = 0; i < gridItems.Count; i++)
        {
            if (gridItems[i].gameObject.activeSelf)
            {
                activeGridItemsCount++;
            }
        }
        Debug.Log(activeGridItemsCount);

        // 20 is the most slots that GridManager.SetRowItems spreads over its rows.
        if (activeGridItemsCount < 20)
        {
            GridManager.instance.SetRowItems(activeGridItemsCount + 1);
        }
    }

    public void movedFromTo(int oldPlace, int newPlace)
    {
        int id = myCarInfoList[oldPlace].id;
        // Only the id moves; the old slot is cleared and the new slot's on-road flag is left as it
        // was.
        myCarInfoList[oldPlace].id = 0;
        myCarInfoList[oldPlace].onRoad = false;
        myCarInfoList[newPlace].id = id;
    }

    public void incrementMoneyWithAnimation(double amount)
    {
        StartCoroutine(moneyIncrementer(amount));

        if (isInTutorial)
        {
            UIManager.instance.moveToTutorialStep(4);
        }
    }

    private double money;

    private IEnumerator moneyIncrementer(double amountToIncrement)
    {
        // The display counts from the balance before this change while money takes the new value
        // at once, so purchase checks see the final balance immediately.
        double tempMoneyToWrite = money;

        money += amountToIncrement;

        double currentIncrementedAmount = 0;
        // The amount is shown in 25 steps, one per frame. Example: +100 shows +4 a frame.
        double stepValue = (amountToIncrement / 25f);

        while (true)
        {
            currentIncrementedAmount += stepValue;
            if (stepValue > 0.0 && currentIncrementedAmount >= amountToIncrement || stepValue < 0.0 && currentIncrementedAmount <= amountToIncrement)
            {
                // The last step shrinks so the shown total lands exactly on the target despite
                // rounding in the running sum.
                double temp = stepValue - (currentIncrementedAmount - amountToIncrement);
                tempMoneyToWrite += temp;
                UIManager.instance.updateMoneyText(tempMoneyToWrite);
                


                break;
            }
            else
            {
                tempMoneyToWrite += stepValue;
                UIManager.instance.updateMoneyText(tempMoneyToWrite);
                yield return new WaitForEndOfFrame();
            }
        }
    }

    public double getMoney()
    {
        // The real balance, which may be ahead of the animated display.
        return money;
    }
}
