/*
 * Serializable record of a car's id, parking place and on-road state.
 */
using UnityEngine;

[System.Serializable]
public class CarInfo
{
    public int id;
    public int placeNo;
    public bool onRoad ;

    public void CopyInfo(CarInfo other)
    {
        id = other.id;
        placeNo = other.placeNo;
        onRoad = other.onRoad;
    }
}
