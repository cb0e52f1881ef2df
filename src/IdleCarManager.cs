/*
 * Creates a fixed pool of twenty inactive follower objects at startup, each holding an IdleCar,
 * and lends them to grid items instead of creating cars on demand. Other code reaches it through
 * the static instance to start, cancel or retime cars by grid item.
 */
using System.Collections.Generic;
using UnityEngine;

public class IdleCarManager : MonoBehaviour
{
    private List<IdleCar> idleCars;

    public static IdleCarManager instance;

    public GameObject followerPrefab;


    private void Awake()
    {
        instance = this;
        idleCars = new List<IdleCar>();
        if (idleCars.Count == 0)
        {
            // The pool size is fixed, so once every car is taken AddIdleCar does nothing.
            for (int i = 0; i < 20; i++)
            {
                GameObject followerGo = Instantiate(followerPrefab);
                IdleCar idleCar = followerGo.GetComponentInChildren<IdleCar>();
                followerGo.SetActive(false);
                idleCars.Add(idleCar);
            }
        }
    }
    
    public  void AddIdleCar(GridItem gridItem, bool startFromRandomPos)
    {
        for (int i = 0; i < idleCars.Count; i++)
        {
            // A car counts as free only when it is off the road and has no owner grid item.
            if (!idleCars[i].onRoad && idleCars[i].ownerGridItem == null)
            {
                idleCars[i].StartIdleCar(gridItem, startFromRandomPos);
                break;
            }
        }
    }

    public void CancelIdleCar(GridItem gridItem)
    {
        for (int i = 0; i < idleCars.Count; i++)
        {
            // Owners are matched by ID rather than by reference, and only the first match is
            // stopped.
            if (idleCars[i].ownerGridItem != null && idleCars[i].ownerGridItem.ID == gridItem.ID)
            {
                idleCars[i].StopIdleCar();
                break;
            }
        }
    }

    public void DoubleCarsSpeed()
    {
        for (int i = 0; i < idleCars.Count; i++)
        {
            if (idleCars[i].onRoad)
            {
                idleCars[i].DoubleSpeed();
            }
        }
    }

    public void NormalCarsSpeed()
    {
        for (int i = 0; i < idleCars.Count; i++)
        {
            if (idleCars[i].onRoad)
            {
                idleCars[i].NormalSpeed();
            }
        }
    }
}
