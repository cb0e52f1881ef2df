/*
 * Drives one car entry in the shop. Init stores the id and sets the picture, and
 * updateBuyItemState caches the price and refreshes the colours and price text. clickedToBuy
 * applies the same money and unlock test as updateBuyItemState before placing the car, using the
 * price cached at the last refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyItem : MonoBehaviour
{
    public int ID;
    public Image buyBtnImage;
    public Text coinCountTxt;
    public Image carImgBig;
    public Image freeBuyImage;

    double amountRequiredToBuy;

    public void Init(int id)
    {
        ID = id;
        carImgBig.sprite = UIManager.instance.GetCarSprite(ID).spriteOnPark;
        controlForAvailability();
    }

    public void updateBuyItemState()
    {
        amountRequiredToBuy =
           FormulaManager.instance.getCarBuyValue(ID);
        controlForAvailability();

        // A car is unlocked when the stored maxMergedLevel minus 4 is at least its id; for
        // example, maxMergedLevel 9 unlocks ids up to 5.
        if (GameManager.instance.getMoney() >= amountRequiredToBuy && PlayerPrefs.GetInt("maxMergedLevel") - 4 >= ID)
        {
            buyBtnImage.color = UIManager.instance.enableColor;
        }
        else
        {
            buyBtnImage.color= UIManager.instance.disableColor;
        }
        coinCountTxt.text = Extensions.ToSymbol(amountRequiredToBuy, false);
        // Locked cars show no price at all.
        if (PlayerPrefs.GetInt("maxMergedLevel") - 4 < ID)
        {
            coinCountTxt.text = string.Empty;
        }
    }

    public void clickedToBuy()
    {
        if (GameManager.instance.getMoney() >= amountRequiredToBuy && PlayerPrefs.GetInt("maxMergedLevel") - 4 >= ID)
        {
            GameManager.instance.putNewCarToEmptyParkingArea(ID, false);
        }
    }

    void controlForAvailability()
    {
        if (PlayerPrefs.GetInt("maxMergedLevel") - 4 >= ID)
        {
            carImgBig.color = new Color(1, 1, 1, 1);
        }
        else
        {
            // Locked cars are drawn as a half-transparent black silhouette.
            carImgBig.color = new Color(0, 0, 0, 0.5f);
        }
    }

    public void tryToFreeBuy()
    {
        adController.current.ShowIncentivizedAdForFreeBuyCar(this);
    }

    public void setBuyIconState(bool state)
    {
        freeBuyImage.gameObject.SetActive(state);
    }
}
