/*
 * Drives a parked car around the road and pays for each lap. StartIdleCar hands the car's parent
 * object to NewPathManager at the formula speed, Update pays the per-lap earning when the car
 * passes the finish point, and StopIdleCar slides the car back to its grid item before
 * DisableIdleCar parks it and removes it from the road.
 */
using UnityEngine;
using DG.Tweening;

public class IdleCar : MonoBehaviour
{
    public bool onRoad = false;

    public GridItem ownerGridItem;

    private float FINISH_POINT_X = 2.114799f;
    private float FINISH_POINT_Y = 0.2350065f;

    private SpriteRenderer _renderer;
    private Transform parent;
    private Transform parentOfCar;
    public bool getScore=false;
    public float yDiffToScorePoint;
    void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
        parent = gameObject.transform.parent;
    }

    public void MyUpdate()
    {
    }
    public void StartIdleCar(GridItem gridItem, bool startFromRandomPos)
    {
        InputManager.instance.nonSelectableTimer = .5f;
        ownerGridItem = gridItem;

        _renderer.sprite = UIManager.instance.GetCarSprite(ownerGridItem.carInfo.id).spriteOnRoad;

        onRoad = true;


        double speedOfCar = FormulaManager.instance.getCarSpeed(ownerGridItem.carInfo.id);
        if (UIManager.instance.IsDoubleSpeedActive())
        {
            // Cars started during double speed begin at twice the formula speed.
            speedOfCar *= 2.0;
        }

        NewPathManager.instance.AddCarToRoad(parent.gameObject, speedOfCar, startFromRandomPos);
        ownerGridItem.SetVisuals();
        transform.localEulerAngles = new Vector3(-90, 0, 0);
    }

    public void StopIdleCar()
    {
        onRoad = false;
        InputManager.instance.nonSelectableTimer = 0.4f;

        parentOfCar = transform.parent;




        // Detached so the tween moves it in world space to the slot; DisableIdleCar reattaches it
        // 0.35 seconds later, after the 0.25-second move.
        transform.parent = null;

        iTween.MoveTo(gameObject, ownerGridItem.transform.position, 0.25f);
        Invoke("DisableIdleCar", 0.35f);
    }

    private void DisableIdleCar()
    {
        transform.parent = parentOfCar;
        transform.localPosition = Vector2.zero;
        // SetAsOnPark also lowers GameManager's on-road count.
        ownerGridItem.SetAsOnPark();
        ownerGridItem.SetVisuals();
        ownerGridItem = null;

        NewPathManager.instance.RemoveCarFromRoad(parent.gameObject);
        parent.gameObject.SetActive(false);
    }

    void Update()
    {
        if (!onRoad)
        {
            return;
        }
        if (!parent.gameObject.activeInHierarchy)
        {
            return;
        }

        yDiffToScorePoint = gameObject.transform.position.y - FINISH_POINT_Y;
        if (getScore)
        {
            if (yDiffToScorePoint > 0.11f)
            {
                // getScore blocks repeat payouts until the car is more than 0.11 above the finish
                // y, so each pass pays once.
                getScore = false;
            }
        }
        if (!getScore)
        {
            if (Mathf.Abs(gameObject.transform.position.x - FINISH_POINT_X) <= 0.1f)
            {
                if (System.Math.Abs(yDiffToScorePoint) < 0.1f)
                {
                    UIManager.instance.PlayGoldParticle();
                    // Example: a car of id 3 pays 25 * 2^2 = 100 per lap.
                    GameManager.instance.incrementMoneyWithAnimation(FormulaManager.instance.getCarPerRoundEarningValue(ownerGridItem.carInfo.id));
                    getScore = true;
                }
            }
        }
    }

    public void DoubleSpeed() {
        double speedOfCar = FormulaManager.instance.getCarSpeed(ownerGridItem.carInfo.id);
        // Recomputed from the base speed each time, so toggling never compounds: car 4 runs at 10
        // doubled and 5 normally.
        speedOfCar *= 2.0;



        NewPathManager.instance.SetCarSpeed(parent.gameObject, speedOfCar);
    }

    public void NormalSpeed() {
        double speedOfCar = FormulaManager.instance.getCarSpeed(ownerGridItem.carInfo.id);
        


        NewPathManager.instance.SetCarSpeed(parent.gameObject, speedOfCar);
    }
}
