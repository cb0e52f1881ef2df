/*
 * Handles mouse drag and drop of grid items each frame. A press selects an item, holding drags its
 * parked sprite and enlarges the arrows or trash target under the cursor, and releasing picks the
 * outcome. Dropping on arrows sends the car to the road through IdleCarManager, trash sells it, an
 * empty slot moves it, and a car with the same id merges the two. selectedGridItem carries the
 * selection across these phases, and a periodic check drops any selection left after the button is
 * up. All input waits while the buy-car panel is open or nonSelectableTimer is positive.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    public GridItem selectedGridItem;

    /// <summary>
    /// Holds the enlarged arrows transform, or null when it is at normal scale.
    /// </summary>
    public Transform arrows;
    /// <summary>
    /// Holds the enlarged trash transform, or null when it is at normal scale.
    /// </summary>
    public Transform trash;

    public LayerMask gridItemLayer;
    public LayerMask bgLayer;

    public static InputManager instance;

    /// <summary>
    /// Counts down to the half-second check near the end of Update.
    /// </summary>
    private float autoReleaseTimer;
    /// <summary>
    /// Set to 0.5 after a merge so clicks are ignored briefly; it keeps falling below zero while
    /// idle, which is harmless because only positive values block input.
    /// </summary>
    public float nonSelectableTimer;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        selectedGridItem = null;
    }

    // Update is called once per frame
    void Update()
    {
        // Returning here also freezes both timers, since their countdowns come after this check.
        if (UIManager.instance.buyCarPanel.activeInHierarchy)
        {
            return;
        }

        nonSelectableTimer -= Time.deltaTime;

        if (nonSelectableTimer > 0)
        {
            return;
        }

        // Only a fresh press with nothing already selected can start a selection.
        if (Input.GetMouseButtonDown(0) && selectedGridItem == null)
        {
            // A ray with zero direction acts as a point test at the cursor.
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 100f, gridItemLayer);

            // Arrows and trash share the grid item layer, so their tags keep them from being
            // picked as items.
            if (hit.collider != null && hit.collider.tag != "arrows" && hit.collider.tag != "trash")
            {
                selectedGridItem = hit.collider.GetComponent<GridItem>();
                selectedGridItem.selectionRenderer.SetActive(true);

                // Tapping a car already on the road recalls it instead of starting a drag, and the
                // selection is cleared at once.
                if (selectedGridItem.carInfo.onRoad)
                {
                    IdleCarManager.instance.CancelIdleCar(selectedGridItem);
                    selectedGridItem = null;
                    if (GameManager.instance.isInTutorial)
                    {
                        UIManager.instance.tutorialCompleted();
                    }
                }
            }
        }

        if (Input.GetMouseButton(0) && selectedGridItem != null)
        {
            // While held, the ray uses bgLayer, so the sprite keeps following the cursor over the
            // background as well as over targets.
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 100f, bgLayer);
            //works if bg layer only arrow-trash and grid item


            if (hit.collider != null)
            {
                // Only the parked sprite moves; release paths that neither move nor clear the item
                // call ResetPosOfItem.
                selectedGridItem.onParkRenderer.transform.position = hit.point;

                Transform arrowTrash = hit.collider.transform;
                if (arrowTrash.tag == "arrows")
                {
                    // The 1.05 threshold separates normal scale 1 from enlarged 1.25, so the
                    // enlargement is applied only once per hover.
                    if (arrowTrash.localScale.x < 1.05f)
                    {
                        arrows = arrowTrash;
                        arrows.localScale = Vector2.one * 1.25f;
                    }
                }

                // Moving off the arrows restores their scale and forgets them.
                if (arrowTrash.tag != "arrows" && arrows != null)
                {
                    if (arrows.localScale.x > 1.05f)
                    {
                        arrows.localScale = Vector2.one;
                        arrows = null;
                    }
                }
                if (arrowTrash.tag == "trash")
                {
                    if (arrowTrash.localScale.x < 1.05f)
                    {
                        trash = arrowTrash;
                        trash.localScale = Vector2.one * 1.25f;
                    }
                }

                // Same restore as for arrows, applied to the trash.
                if (arrowTrash.tag != "trash" && trash != null)
                {
                    if (trash.localScale.x > 1.05f)
                    {
                        trash.localScale = Vector2.one;
                        trash = null;
                    }
                }
            }


        }

        if (Input.GetMouseButtonUp(0) && selectedGridItem != null)
        {
            // Release tests the grid item layer again, so only grid items, arrows and trash count
            // as drop targets.
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero, 100f, gridItemLayer);

            if (hit.collider != null)
            {
                if (hit.collider.tag == "arrows")
                {
                    // If SetAsOnRoad returns false the item stays selected, and the periodic check
                    // below returns it to its slot.
                    bool isAdded = selectedGridItem.SetAsOnRoad();
                    if (isAdded)
                    {
                        IdleCarManager.instance.AddIdleCar(selectedGridItem, false);
                        selectedGridItem = null;
                        if (GameManager.instance.isInTutorial)
                        {
                            UIManager.instance.hideTutorialFinger();
                        }
                        else if (AnalyticsController.instance.IsACarPutToRoad == 0)
                        {
                            // Logged only outside the tutorial and only once, because the flag is
                            // set to 1 right after.
                            AnalyticsController.instance.LogFirstCarToRoadPurchase();
                            AnalyticsController.instance.IsACarPutToRoad = 1;
                        }
                    }
                    if (arrows != null)
                    {
                        arrows.localScale = Vector2.one;
                        arrows = null;
                    }
                    if (trash != null)
                    {
                        trash.localScale = Vector2.one;
                        trash = null;
                    }
                }
                else if (hit.collider.tag == "trash")
                {
                    // The item is sold first and then its slot is cleared.
                    selectedGridItem.SetAsSold();
                    selectedGridItem.ClearItem();
                    selectedGridItem = null;
                    if (arrows != null)
                    {
                        arrows.localScale = Vector2.one;
                        arrows = null;
                    }
                    if (trash != null)
                    {
                        trash.localScale = Vector2.one;
                        trash = null;
                    }

                }
                else
                {
                    GridItem newGridItem = hit.collider.GetComponent<GridItem>();
                    //transfer to another slot or into gridItem           
                    if (newGridItem.isEmpty)
                    {
                        // Dropping onto its own slot does nothing here; the periodic check later
                        // puts it back.
                        if (newGridItem.ID != selectedGridItem.ID)
                        {
                            //move in empty palce
                            int fromID = selectedGridItem.ID;
                            Debug.Log("empty grid, change palce");
                            // The car info goes into a fresh CarInfo before the source slot is
                            // cleared, and that copy is given to the destination.
                            CarInfo selectedCarInfo = new CarInfo();
                            selectedCarInfo.CopyInfo(selectedGridItem.carInfo);
                            selectedGridItem.ClearItem();
                            selectedGridItem = null;
                            newGridItem.SetGridItem(selectedCarInfo);
                            // fromID is read before the selection is nulled so GameManager still
                            // gets the source slot.
                            GameManager.instance.movedFromTo(fromID, newGridItem.ID);
                        }

                    }
                    else if (!newGridItem.carInfo.onRoad && newGridItem.carInfo.id == selectedGridItem.carInfo.id && newGridItem.ID != selectedGridItem.ID)
                    {
                        //merge
                        CarInfo selectedCarInfo = new CarInfo();
                        // A merge needs the same car id, a destination that is not on the road and
                        // a different slot; for example, two id 3 cars in slots 2 and 5 merge into
                        // slot 5.
                        selectedCarInfo.CopyInfo(selectedGridItem.carInfo);
                        selectedGridItem.ClearItem();
                        selectedGridItem = null;
                        newGridItem.MergeItem(selectedCarInfo);
                        // Blocks input for half a second after a merge.
                        nonSelectableTimer = 0.5f;
                    }
                    else
                    {
                        //same 
                        Debug.Log("same place or cannot merge because of different level");
                        // Any other drop puts the item back where it was.
                        selectedGridItem.ResetPosOfItem();
                        selectedGridItem = null;
                    }


                }
            }
            else
            {
                //no grid found
                Debug.Log("no grid item");
                // Releasing over nothing also puts the item back.
                selectedGridItem.ResetPosOfItem();
                selectedGridItem = null;
            }
        }

        //auto release the gridItem
        if ((autoReleaseTimer -= Time.deltaTime) < 0)
        {
            // Twice a second, a selection held with the button up returns to its slot, covering
            // releases no branch above cleared.
            autoReleaseTimer = 0.5f;
            if (!Input.GetMouseButton(0) && selectedGridItem != null)
            {
                selectedGridItem.ResetPosOfItem();
                selectedGridItem = null;
            }
        }
    }
}
