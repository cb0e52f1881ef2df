/*
 * Serializable pair of sprites for a car when parked and when on the road.
 */
using UnityEngine;

[System.Serializable]
public class CarSprites
{
    public Sprite spriteOnPark;
    public Sprite spriteOnRoad;
}
