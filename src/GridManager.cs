/*
 * Lays out up to 20 parking slots over five rows and spaces the active rows vertically.
 * SetRowItems decides how many slots each row shows, then SetCloumn centres the active rows,
 * spreading them wider when fewer are active.
 */
using UnityEngine;
using System.Collections.Generic;



public class GridManager : MonoBehaviour
{
    public List<Row> rows;
    public int activeCount;
    public int count;
    int[] rowDatas = new int[5];
    public float distance = .575f;
    public static GridManager instance;

    private void Awake()
    {
        instance = this;
    }
    private void Start()
    {
    }
    public void SetRowItems(int parkingCount)
    {

        for (int i = 0; i < 5; i++)
        {
            rowDatas[i] = 0;
        }
        for (int i = 0; i < 10; i++)
        {
            // The first ten slots go two per row from the top row. Example: 4 slots give rows 2,
            // 2, 0, 0, 0.
            if (i + 1 <= parkingCount) rowDatas[i / 2]++;
        }

        parkingCount -= 10;

        if (parkingCount > 0)
        {
            for (int i = 0; i < 5; i++)
            {
                // Slots 11 to 15 add one to each row in turn, and 16 to 20 do so again: 13 slots
                // give 3, 3, 3, 2, 2 and 20 give four per row.
                if (i + 1 <= parkingCount) rowDatas[i]++;
            }
        }

        parkingCount -= 5;

        if (parkingCount > 0)
        {
            for (int i = 0; i < 5; i++)
            {
                if (i + 1 <= parkingCount) rowDatas[i]++;
            }
        }

        for (int i = 0; i < rows.Count; i++)
        {
            rows[i].SetActivs(rowDatas[i]);
        }
        SetCloumn();
    }

    public void SetCloumn()
    {
        distance = .575f;
        activeCount = 0;
        for (int i = 0; i < rows.Count; i++)
        {
            if (rows[i].active)
            {
                activeCount++;
            }
        }
        // Example: 2 of 5 rows active give spacing 0.575 + 3 * 0.12 = 0.935, placing the rows at
        // +0.935 and -0.935.
        distance += (rows.Count - activeCount) * .12f;
        int rowPosition = activeCount - 1;
        for (int i = 0; i < activeCount; i++)
        {
            rows[i].transform.localPosition = new Vector3(0, rowPosition * distance, 0);
            rowPosition -= 2;
        }
        for (int i = 0; i < rows.Count; i++)
        {
            rows[i].SetRowScale();
        }
    }

}
