/*
 * Holds one parking slot's car and shows it as parked, driving or empty. Its carInfo is filled by
 * copying fields from GameManager's list entry, and each state change (merge, road, park, sell) is
 * reported to GameManager so both records agree. A merge plays the slot's animation and upgrades
 * the car half a second later.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;

public class GridItem : MonoBehaviour
{
    public int ID;
    public CarInfo carInfo;

    public SpriteRenderer bgRenderer;

    public SpriteRenderer onRaoadRenderer;
    public SpriteRenderer onParkRenderer;
    public GameObject selectionRenderer;
    public GameObject back;

    public bool isEmpty
    {
        get
        {
            // A car id of 0 means the slot is empty.
            return carInfo.id == 0;
        }
    }

    public bool isUnlocked = false;

    public Animation mergeAnim;

    private void Awake()
    {
        mergeAnim = GetComponent<Animation>();
    }

    public void Init(int _id)
    {
        isUnlocked = false;
        ID = _id;

        carInfo.id = 0;
        carInfo.onRoad = false;
        // Every setter here resets placeNo to ID, so GameManager indexes its list by this slot.
        carInfo.placeNo = ID;

        SetVisuals();
    }

    public void ClearItem()
    {
        carInfo.id = 0;
        carInfo.onRoad = false;
        carInfo.placeNo = ID;

        // Moves the park sprite back onto the road renderer's position, undoing any offset applied
        // elsewhere.
        onParkRenderer.transform.position = onRaoadRenderer.transform.position;
        selectionRenderer.SetActive(false);
        SetVisuals();
    }

    public void ResetPosOfItem()
    {
        onParkRenderer.transform.position = onRaoadRenderer.transform.position;
        selectionRenderer.SetActive(false);
    }

    public void LoadGrid(CarInfo _carInfo)
    {
        isUnlocked = true;
        carInfo.id = _carInfo.id;
        carInfo.onRoad = _carInfo.onRoad;
        carInfo.placeNo = ID;
        SetVisuals();
    }

    public void SetGridItem(CarInfo _carInfo)
    {
        isUnlocked = true;
        carInfo.id = _carInfo.id;
        carInfo.onRoad = _carInfo.onRoad;
        carInfo.placeNo = ID;
        SetVisuals();
    }

    public void SetVisuals()
    {
        selectionRenderer.SetActive(false);
        back.SetActive(false);
        if (carInfo.id == 0)
        {
            onRaoadRenderer.enabled = false;
            onParkRenderer.enabled = false;
        }
        else
        {
            Sprite sprite = UIManager.instance.GetCarSprite(carInfo.id).spriteOnPark;
            // Both renderers show the park sprite; which one is enabled tells parked from driving,
            // and back appears only while driving.
            onRaoadRenderer.sprite = onParkRenderer.sprite = sprite;
            onRaoadRenderer.enabled = false;
            onParkRenderer.enabled = false;
            if (carInfo.onRoad)
            {
                onRaoadRenderer.enabled = true;
                back.SetActive(true);
            }
            else
            {
                back.SetActive(false);
                onParkRenderer.enabled = true;
            }
        }
    }
    public void MergeItem(CarInfo carInfo)
    {
        onRaoadRenderer.enabled = true;
        mergeAnim.Play();
        StartCoroutine(UpgradeAfterMerge(carInfo, .5f));
    }

    IEnumerator UpgradeAfterMerge(CarInfo mergedCarInfo, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        // The upgrade waits for the delay so the animation plays on the old car; ids stop at 20.
        carInfo.id++;

        carInfo.id = Math.Min(carInfo.id, 20);

        SetVisuals();
        onRaoadRenderer.enabled = false;
        // Called after the id increase so GameManager stores the upgraded car in this slot and
        // clears mergedCarInfo's slot.
        GameManager.instance.mergeTwoCars(mergedCarInfo, carInfo);
        UIManager.instance.IsItNewCar(carInfo.id);
        UIManager.instance.PlayStarParticle(transform.position);
    }

    public bool SetAsOnRoad()
    {
        // Empty slots never go on the road.
        if (carInfo.id == 0) return false;
        bool accepted = GameManager.instance.putCarOnRoad(carInfo);
        if (accepted)
        {
            ResetPosOfItem();
            onParkRenderer.enabled = false;

            carInfo.onRoad = true;

            onRaoadRenderer.enabled = true;

        }
        else
        {
            // On refusal the car stays in the park with its sprite reset.
            ResetPosOfItem();
            onParkRenderer.enabled = true;
            carInfo.onRoad = false;

            onRaoadRenderer.enabled = false;
        }
        return accepted;
    }
    public void SetAsSold()
    {
        GameManager.instance.sellCar(carInfo);
    }

    public void SetAsOnPark()
    {
        // GameManager is told first so the on-road count drops before the visuals change.
        GameManager.instance.takeCarFromRoad(carInfo);
        ResetPosOfItem();
        //Go back to park
        onParkRenderer.enabled = true;


        carInfo.onRoad = false;

        onRaoadRenderer.enabled = false;
    }
}
