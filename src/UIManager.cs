/*
 * Drives the game's on-screen interface: money and earnings texts, level bar, unlock and level
 * popups, the idle reward panel, the 2x speed countdown, the buy-car grid and the tutorial finger.
 * Awake publishes the object through the static instance, and other components call its update
 * methods; it reads and writes GameManager, IdleCarManager, adController and AnalyticsController.
 * The PlayerPrefs key "maxMergedLevel" is shared state: it decides when the buy-car button appears
 * and which buy item shows the free icon. The timer field is read by IsDoubleSpeedActive, which
 * doubles the displayed earnings while the countdown runs. The tutorial finger tweens re-run
 * themselves through DOTween OnComplete callbacks only while tutorialCurrentStep still matches, so
 * changing the step ends those loops.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// GetCarSprite clamps grade to 1..20 and reads index grade-1, so this list needs at least 20
    /// entries or the lookup throws.
    /// </summary>
    public List<CarSprites> carSprites;


    public Image newBasicCarBuyImage;
    public Text newBasicCarBuyText;
    public Text moneyText;
    public Text perRoundEarningText;
    public Text onRoadText;
    public Text onRoadAllowedText;
    public Text levelValueText;
    public Image levelProgressBarImage;

    public Color disableColor;
    public Color enableColor;


    public List<ParticleSystem> goldParticles;



    public Text newLevelTxt;
    public Image pistImageInNewLevelPanel;
    public Image parkImageInNewLevelPanel;
    public GameObject rewardPanel;
    public Button collectButton;
    public Text rewardText;

    public GameObject buyCarPanel;
    public Text carBuyCurrentGoldText;
    public GameObject buyCarOpenButton;
    public Transform buyItemGridParent;
    public GameObject buyItemPrefab;
    /// <summary>
    /// Holds the 20 items created in Start; it is null until then, so setVisibleFreeBuyIcon and
    /// updateBuyCarPanelStates depend on Start having run.
    /// </summary>
    List<BuyItem> buyItemList;

    public static UIManager instance;

    /// <summary>
    /// Counter for round-robin selection among goldParticles; it only grows.
    /// </summary>
    int goldParticleIndex;
    public ParticleSystem konfeti;
    public Image newCar;
    public ParticleSystem starParticle;

    public ParticleSystem starParticleMove;

    public Transform starParticleEndPos;
    /// <summary>
    /// Progress of the reward count-up; it is reset to 0 in showRewardPanel and passes 1 on the
    /// last frame.
    /// </summary>
    float lerp;

    public GameObject titleGo;
    public GameObject timerGo;
    /// <summary>
    /// Seconds left on the 2x speed countdown; 0 means the boost is off.
    /// </summary>
    int timer = 0;
    public Text timerTxt;
    public Image speed2XImage;
    public GameObject trashImage;
    public GameObject arrowGameObject;

    /// <summary>
    /// Guards the self-repeating finger tweens; each loop continues only while this equals its
    /// step.
    /// </summary>
    int tutorialCurrentStep;
    public Image firstStep_FingerImage;
    public Transform secondGridTransformFortutorial;
    public Transform firstGridTransformFortutorial;

    /// <summary>
    /// Controls the reward count-up speed; with the 2.4 factor in incrementReward, the count-up
    /// takes 3 / 2.4 = 1.25 seconds.
    /// </summary>
    float duration = 3f;

    private void Awake()
    {
        // Set in Awake so other components can reach this object from their Start methods; a
        // second UIManager would overwrite it.
        instance = this;
    }

    void Start()
    {
        double money = GameManager.instance.MyMoneyInMemory;
        moneyText.text = money.ToSymbol();
        carBuyCurrentGoldText.text = moneyText.text;

        double basicCarBuyValue = FormulaManager.instance.getCarBuyValue(1);

        newBasicCarBuyText.text = basicCarBuyValue.ToSymbol();

        // Colours the basic-car buy button by whether current money covers the price of a grade 1
        // car.
        enableDisableNewBasicCarImage(money >= basicCarBuyValue);


        buyItemList = new List<BuyItem>();
        // Creates buy items for grades 1..20; item at index i is initialised with grade i+1.
        for (int i = 0; i < 20; i++)
        {
            GameObject buyItemGo = Instantiate(buyItemPrefab);
            buyItemGo.transform.SetParent(buyItemGridParent);
            // Scale is set after parenting because SetParent keeps the world transform and so
            // alters local scale.
            buyItemGo.transform.localScale = Vector2.one;
            BuyItem buyItem = buyItemGo.GetComponent<BuyItem>();
            buyItem.Init(i + 1);
            buyItemList.Add(buyItem);
        }

        // The buy-car button appears only once a merged car of level 6 or higher has been
        // recorded.
        if (PlayerPrefs.GetInt("maxMergedLevel", 0) >= 6)
        {
            buyCarOpenButton.gameObject.SetActive(true);
        }
        updateBuyCarPanelStates();
    }

    public void updateBuyCarPanelStates()
    {
        // Items are refreshed only while the open button is active in the hierarchy, so nothing
        // updates before level 6 is reached.
        if (buyCarOpenButton.gameObject.activeInHierarchy)
        {
            for (int i = 0; i < 20; i++)
            {
                foreach (BuyItem item in buyItemList)
                {
                    item.updateBuyItemState();
                }
            }
        }
    }


    public void updateMoneyText(double amountToSet)
    {
        moneyText.text = amountToSet.ToSymbol();
        // Keeps the buy panel's gold text identical to the main money text.
        carBuyCurrentGoldText.text = moneyText.text;
    }

    public void updateOnRoadRatioTexts(int onRoadCount, int allowedCount)
    {
        onRoadText.text = "" + onRoadCount;
        onRoadAllowedText.text = "" + allowedCount;
    }

    public void showNewLevelPopup()
    {
        newLevelTxt.text = "LEVEL " + GameManager.instance.Level.ToString();
        parkImageInNewLevelPanel.gameObject.SetActive(true);
        pistImageInNewLevelPanel.gameObject.SetActive(true);
        // Both images are first shown, then the pist image is hidden for levels above 10.
        if (GameManager.instance.Level > 10)
            pistImageInNewLevelPanel.gameObject.SetActive(false);
        newLevelTxt.transform.parent.gameObject.SetActive(true);

        konfeti.Play();
    }
    public void updateNewBasicCarBuyText(double amountToSet)
    {
        newBasicCarBuyText.text = amountToSet.ToSymbol();
    }

    public void enableDisableNewBasicCarImage(bool state)
    {
        if (state)
        {
            newBasicCarBuyImage.color = enableColor;
        }
        else
        {
            newBasicCarBuyImage.color = disableColor;
        }
    }

    public void updatePerSecondEarningValue(double amountToSet)
    {
        // Only the displayed rate is doubled while the 2x timer runs; the caller's value is
        // unchanged.
        if (IsDoubleSpeedActive())
            amountToSet *= 2;

        perRoundEarningText.text = amountToSet.ToSymbol();
    }

    public CarSprites GetCarSprite(int grade)
    {
        // Out-of-range grades are clamped, e.g. 0 reads index 0 and 25 reads index 19.
        if (grade > 20)
            grade = 20;
        if (grade < 1)
            grade = 1;

        return carSprites[grade - 1];
    }

    public void updateLevelTextAndImage(int currentLevel, int currentLevelInnerValue, int currentLevelMaxValue)
    {
        levelValueText.text = "" + currentLevel;

        // The cast avoids integer division: 3 of 4 gives 0.75 rather than 0.
        levelProgressBarImage.fillAmount = (float)currentLevelInnerValue / currentLevelMaxValue;
    }

    public void PlayGoldParticle()
    {
        // Cycles through the particles, e.g. with three systems it plays indices 0, 1, 2, 0.
        goldParticles[(goldParticleIndex % goldParticles.Count)].Play();
        goldParticleIndex++;
    }

    public void IsItNewCar(int mergedLevel)
    {
        // Acts only the first time a level exceeds the stored maximum; equal or lower levels do
        // nothing.
        if (PlayerPrefs.GetInt("maxMergedLevel", 0) < mergedLevel)
        {
            Debug.Log(" bu seviyede bir araba ilk defa açılıyor");
            PlayerPrefs.SetInt("maxMergedLevel", mergedLevel);
            // The stored maximum is updated before the popup, so a repeat call with the same level
            // is ignored.
            ShowUnlockedCarPopUp(GetCarSprite(mergedLevel).spriteOnPark);

            if (mergedLevel >= 6)
            {
                buyCarOpenButton.gameObject.SetActive(true);
                // Reaching level 6 reveals the buy button, and the ad controller rechecks its
                // buttons afterwards.
                adController.current.reCheckButtonStates();

            }

            AnalyticsController.instance.LogAchievedCarLevel(mergedLevel);
        }
    }

    public void ShowUnlockedCarPopUp(Sprite newCarSprite)
    {
        newCar.sprite = newCarSprite;
        newCar.transform.parent.gameObject.SetActive(true);

        konfeti.Play();
    }

    public void PlayStarParticle(Vector3 pos)
    {
        // Both systems start at pos; only the moving one is tweened to the end point over 0.5
        // seconds.
        starParticle.transform.position = starParticleMove.transform.position = pos;
        starParticle.Play();
        starParticleMove.Play();

        iTween.MoveTo(starParticleMove.gameObject, starParticleEndPos.position, .5f);
    }

    public void showRewardPanel()
    {
        konfeti.Play();
        lerp = 0;
        // Collect stays disabled until incrementReward finishes counting up.
        collectButton.interactable = false;
        rewardPanel.SetActive(true);

        StartCoroutine("incrementReward");


    }

    IEnumerator incrementReward()
    {
        while (true)
        {
            // Each frame adds deltaTime * 0.8, so lerp reaches 1 after 1.25 seconds.
            lerp += Time.deltaTime * 2.4f / duration;



            // Progress is truncated to thousandths, e.g. lerp 0.5 gives 500, and a prize of 2000
            // shows 2000 * 500 / 1000 = 1000.
            long longLerp = (long)(1000 * lerp);

            double tempScore =  GameManager.instance.IdlePrizeMoney * longLerp /1000;
            // The last frame overshoots past 1, so the shown value is clamped to the prize.
            if (tempScore >=  GameManager.instance.IdlePrizeMoney)
            {
                tempScore =  GameManager.instance.IdlePrizeMoney;
            }



            rewardText.text = tempScore.ToSymbol();
            // On reaching the full prize it shows the exact amount, enables collect and ends the
            // coroutine.
            if (tempScore >=  GameManager.instance.IdlePrizeMoney)
            {
                rewardText.text =  GameManager.instance.IdlePrizeMoney.ToSymbol();
                collectButton.interactable = true;
                break;
            }

            yield return null;
        }
    }

    public void collectPrize(int multiplier)
    {
        GameManager.instance.isLastRewardCollected = true;
        // Adds prize times multiplier, e.g. 500 with multiplier 3 adds 1500, then clears the
        // stored prize.
        GameManager.instance.incrementMoneyWithAnimation(GameManager.instance.IdlePrizeMoney * multiplier);
        GameManager.instance.IdlePrizeMoney = 0;
        rewardPanel.SetActive(false);
    }

    public void Activate2XSpeed()
    {
        titleGo.SetActive(false);
        timerGo.SetActive(true);
        // Stopping by name first means a second activation restarts the countdown rather than
        // running two timers.
        StopCoroutine("StartTimerFor2XSpeed");
        StartCoroutine("StartTimerFor2XSpeed");
    }

    IEnumerator StartTimerFor2XSpeed()
    {
        IdleCarManager.instance.DoubleCarsSpeed();
        // 150 seconds, shown as 2:30.
        timer = 150;

        // The timer is already above 1 here, so the displayed earnings are doubled.
        updatePerSecondEarningValue(GameManager.instance.getOnRoadEarningPerSecond());

        // Shows the text, waits a second, then decrements, so the display runs from 2:30 down to
        // 0:01.
        do
        {
            timerTxt.text = TimerToText();
            yield return new WaitForSeconds(1f);
            timer -= 1;
        } while (timer > 0);
        IdleCarManager.instance.NormalCarsSpeed();
        timer = 0;
        timerGo.SetActive(false);
        titleGo.SetActive(true);

        adController.current.ChangeButtonStatus(adController.current.isIncentivizedAvailable());

        // The timer is back at 0, so the earnings are shown undoubled again.
        updatePerSecondEarningValue(GameManager.instance.getOnRoadEarningPerSecond());
    }

    string TimerToText()
    {
        // For example, 65 gives minute 1 and second 5, formatted as "1:05".
        int minute = timer / 60;
        int second = timer % 60;

        string temp = minute.ToString() + ":";

        temp += second < 10 ? "0" + second.ToString() : second.ToString();
        return temp;
    }

    public bool IsDoubleSpeedActive()
    {
        // Returns false during the final second, when timer is 1, even though the countdown is
        // still shown.
        return timer > 1;
    }

    public void closeBuyCarPanel()
    {
        buyCarPanel.gameObject.SetActive(false);
    }

    public void setVisibleFreeBuyIcon()
    {
        // Clears every icon first, so at most one free icon is visible.
        setAllFreeBuyIconInvisible();
        int mergedLevel = PlayerPrefs.GetInt("maxMergedLevel", 0);
        if (mergedLevel >= 6)
        {
            // Index is level minus 5, e.g. maxMergedLevel 8 picks index 3, the item initialised
            // with grade 4.
            buyItemList[mergedLevel - 5].setBuyIconState(true);
        }
    }

    public void setAllFreeBuyIconInvisible()
    {
        foreach (BuyItem item in buyItemList)
        {
            item.setBuyIconState(false);
        }
    }

    public void moveToTutorialStep(int step)
    {
        // Storing the step first makes any running finger loop for another step stop at its next
        // completion. Steps outside 1..4 only store the value.
        tutorialCurrentStep = step;

        if (step == 1)
        {
            trashImage.gameObject.SetActive(false);
            speed2XImage.gameObject.SetActive(false);
            firstStep_FingerImage.gameObject.SetActive(true);
        }
        else if (step == 2)
        {
            newBasicCarBuyImage.gameObject.SetActive(false);
            moveTutorialFingerWithinGrids();
        }
        else if (step == 3)
        {
            moveTutorialFingerWithinRoad();
        }
        else if (step == 4)
        {
            Vector3 tempVec = new Vector3(0, -.5f, 0);

            // Step 4 parks the finger just below the first grid without animating it.
            firstStep_FingerImage.gameObject.transform.position = firstGridTransformFortutorial.position + tempVec;

            firstStep_FingerImage.gameObject.SetActive(true);
        }
    }

    void moveTutorialFingerWithinGrids()
    {
        if (tutorialCurrentStep == 2)
        {
            Debug.Log(" $$$ Here 2");
            Vector3 tempVec = new Vector3(0, -.5f, 0);

            firstStep_FingerImage.gameObject.SetActive(false);
            firstStep_FingerImage.gameObject.transform.position = secondGridTransformFortutorial.position + tempVec;

            firstStep_FingerImage.gameObject.SetActive(true);
            // OnComplete calls this method again, so the finger repeats the
            // second-grid-to-first-grid move while the step stays 2.
            firstStep_FingerImage.gameObject.transform.DOMove(firstGridTransformFortutorial.position + tempVec, 1f).OnComplete(moveTutorialFingerWithinGrids);
        }
    }

    void moveTutorialFingerWithinRoad()
    {
        if (tutorialCurrentStep == 3)
        {
            Debug.Log(" $$$ Here 3 ");
            Vector3 tempVec = new Vector3(0, -.5f, 0);

            firstStep_FingerImage.gameObject.SetActive(false);
            firstStep_FingerImage.gameObject.transform.position = firstGridTransformFortutorial.position + tempVec;

            firstStep_FingerImage.gameObject.SetActive(true);
            // Same self-repeating pattern as the grid loop, moving from the first grid to the
            // arrow while the step stays 3.
            firstStep_FingerImage.gameObject.transform.DOMove(arrowGameObject.transform.position + tempVec, 1f).OnComplete(moveTutorialFingerWithinRoad);
        }
    }

    public void hideTutorialFinger()
    {
        firstStep_FingerImage.gameObject.SetActive(false);
        // Setting step 4 ends both looping finger animations at their next completion.
        tutorialCurrentStep = 4;
    }

    public void tutorialCompleted()
    {
        firstStep_FingerImage.gameObject.SetActive(false);
        trashImage.gameObject.SetActive(true);
        newBasicCarBuyImage.gameObject.SetActive(true);
        // The completion flag is persisted before the game leaves tutorial mode and the ad buttons
        // are rechecked.
        PlayerPrefs.SetInt("isTutorialCompleted", 1);
        GameManager.instance.isInTutorial = false;
        adController.current.reCheckButtonStates();
    }

}
