/*
 * Turns persisted upgrade levels into the game's prices, earnings, speeds and merge goals. The
 * basic car's price rests on one PlayerPrefs counter, while each car id from 2 upward has its own
 * counter in a list that Awake rebuilds from an underscore-joined string and saveLastState writes
 * back. GameManager reads the getters and raises or lowers the counters after purchases and sales.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

class FormulaManager : MonoBehaviour
{

    public static FormulaManager instance;

    [HideInInspector]
    public List<int> directBuyUpgradeLevelList = new List<int>();

    public int BaseUpgradeLevel
    {
        get
        {
            return PlayerPrefs.GetInt("BaseUpgradeLevel", 1);
        }
        set
        {
            PlayerPrefs.SetInt("BaseUpgradeLevel", value);
        }
    }

    public string DirectBuyBaseUpgradeLevelString
    {
        get
        {
            return PlayerPrefs.GetString("DirectBuyBaseUpgradeLevelString", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("DirectBuyBaseUpgradeLevelString", value);
        }
    }

    // Use this for initialization
    void Awake()
    {
        instance = this;
        Debug.Log(" $$$ DirectBuyBaseUpgradeLevelString : " + DirectBuyBaseUpgradeLevelString);
        if (DirectBuyBaseUpgradeLevelString != null && DirectBuyBaseUpgradeLevelString != string.Empty)
        {
            // Pieces are read in saved order, so list position stays aligned with car id; a
            // non-numeric piece makes int.Parse throw.
            string[] levels = DirectBuyBaseUpgradeLevelString.Split('_');
            foreach (string i_level in levels)
            {
                int level = int.Parse(i_level);
                directBuyUpgradeLevelList.Add(level);
            }
        }
        else
        {
            Debug.Log(" $$$ Opened first time. Init List with 19 size.");
            for (int i = 0; i < 19; i++)
            {
                directBuyUpgradeLevelList.Add(1);
            }
        }


    }

    //No CarInfo.id is given, use basic car
    public double getCarBuyValue(int carId = 1)
    {
        if (carId == 1)
        {
            // Here carId is 1, so the factor is 1. At BaseUpgradeLevel 1: 93.2 * e^0.0677 ≈ 99.7,
            // rounded up to 100.
            return Math.Ceiling(93.2 * Math.Exp(BaseUpgradeLevel * 0.0677) * carId);
        }
        else
        {
            // Example for car 2 at its first level: base 1901 times e^0 = 1 gives 1901; each
            // further level multiplies by about 1.175.
            return Math.Ceiling(getCarBaseBuyValueForDirectBuy(carId) * Math.Exp((directBuyUpgradeLevelList[carId - 2] - 1) * 0.1613));
        }
    }

    //Price of the car in 0. level
    private double getCarBaseBuyValueForDirectBuy(int carId)
    {
        return Math.Ceiling(675.0 * Math.Exp((carId - 1) * 1.035));
    }

    private double getCarPreviousBuyValue(int carId)
    {
        return Math.Ceiling(93.2 * Math.Exp((BaseUpgradeLevel - 1) * 0.0677) * carId);
    }

    public double getCarSellValue(int carId)
    {
        // Half the basic car's price one level back, times the car id: at BaseUpgradeLevel 2 that
        // earlier price is 100, so car 3 sells for 150.
        return Math.Ceiling(getCarPreviousBuyValue(1) * carId / 2.0);
    }


    public double getCarPerSecondEarningValue(int carId)
    {
        return 2.05 * Math.Exp(carId * 0.7463);
    }

    public double getCarPerRoundEarningValue(int carId)
    {
        // Doubles per id: car 1 pays 25 per lap, car 3 pays 100.
        return 25.0 * Math.Pow(2, carId - 1);
    }

    public int getCompleteValueForLevel()
    {
        int myLevel = GameManager.instance.Level;
        // Merges needed for the current level: level 1 gives 4 * e^0.22 ≈ 4.98, so 5.
        return (int)Math.Ceiling(4.0 * Math.Exp(myLevel * 0.22));
    }

    public void incrementBaseUpgradeLevel(int carId)
    {
        if (carId == 1)
        {
            BaseUpgradeLevel++;
        }
        else
        {
            directBuyUpgradeLevelList[carId - 2]++;
        }
    }

    public void decreaseBaseUpgradeLevel()
    {
        BaseUpgradeLevel--;
    }

    public double getCarSpeed(int carId = 1)
    {
        return 4.0 + carId / 4.0;
    }

    public void saveLastState()
    {
        string stringListToSave = string.Empty;
        foreach (int level in directBuyUpgradeLevelList)
        {
            stringListToSave = stringListToSave + level + "_";
        }


        // Drops the trailing underscore so Awake's split yields no empty piece.
        stringListToSave = stringListToSave.Remove(stringListToSave.Length - 1);
        DirectBuyBaseUpgradeLevelString = stringListToSave;
    }
}
