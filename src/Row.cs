using System.Collections.Generic;
using UnityEngine;

public class Row : MonoBehaviour
{
    //if active
    public bool active;
    //true item count
    public int itemCount;

    //no memory allocation
    public List<Transform> rowItems;

    // Start is called before the first frame update
    void Start()
    {
       
    }

    //drawing if it is starting raw
    public void SetActivs(int _itemCount)
    {
        active = false;
        itemCount = _itemCount;
        for (int i = 0; i < rowItems.Count; i++)
        {
            if (i < itemCount)
            {
                rowItems[i].gameObject.SetActive(true);
                active = true;
            }
            else
            {
                rowItems[i].gameObject.SetActive(false);
            }
        }
    }

    public void SetRowScale()// call also rows relative position 
    {
        if (!active)
        {
            return;
        }
        // Fewer items make the row larger; for example 2 of 4 slots with activeCount 5 gives scale
        // 1.1, capped at 1.65.
        float hiddenItemCount = rowItems.Count - itemCount;
        float scale = hiddenItemCount / itemCount;

        //to be more adaptive screenSize
        scale *= (0.1f + ((5 - GridManager.instance.activeCount) * 0.15f));

        scale = scale + 1;
        scale = Mathf.Clamp(scale, 1, 1.65f);          
        transform.localScale =new Vector3(scale,scale,1);
        
        // Items are placed at -distance times (n-1), (n-3) and so on; with 3 items the offsets are
        // -2d, 0 and 2d, so the row is centred.
        int rowMyIndex = itemCount - 1;
        float distance = 0.55f;

        // Fewer active rows widen the gap by 0.04 for each row below 5.
        distance += ((5 - GridManager.instance.activeCount )* 0.04f);
        for (int i = 0; i < rowItems.Count; i++)
        {
            if (rowItems[i].gameObject.activeSelf)
            {
                rowItems[i].localPosition = new Vector3(-distance * rowMyIndex,0,0);
                rowMyIndex -= 2;
            }
        }
    }    
}
