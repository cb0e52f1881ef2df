/*
 * Puts follower objects onto a Dreamteck spline found on this object, choosing their start percent
 * and speed, and rewinds them on removal. It also returns world positions of the spline's points
 * by index.
 */
using UnityEngine;
using Dreamteck.Splines;


//singleton
public class NewPathManager : MonoBehaviour
{
    public SplineComputer path;
    SplineComputer originalPath;

    public static NewPathManager instance;

    private void Awake()
    {
        instance = this;
        path = GetComponent<SplineComputer>();
    }

    public Vector3 getPositionByIndex(int index)
    {
        //own positions index (all 0-9 )
        index %= 10;
        // The index wraps at ten, so 13 reads point 3.
        SplinePoint[] pathPoints = path.GetPoints(SplineComputer.Space.World);
        return pathPoints[index].position;
    }

    // car 1 subscribe
    public void AddCarToRoad(GameObject followerGo, double carSpeed, bool startFromRandomPos)
    {
        followerGo.SetActive(true);
        if (startFromRandomPos)
        {
            // Random.Range with ints leaves out the upper bound, so the start is between 0.30 and
            // 0.69 of the spline.
            float randomPercent = Random.Range(30, 70) / 100f;
            followerGo.GetComponent<SplineFollower>().SetPercent(randomPercent);
        }
        else
        {
            followerGo.GetComponent<SplineFollower>().SetPercent(0);
        }
        // Speed and spline are assigned after the start percent is set.
        followerGo.GetComponent<SplineFollower>().followSpeed = (float)carSpeed;
        followerGo.GetComponent<SplineFollower>().computer = path;
    }

    //car 2 unsubs
    public void RemoveCarFromRoad(GameObject followerGo)
    {
        // Removal only rewinds the follower to the spline start; nothing here deactivates it.
        followerGo.GetComponent<SplineFollower>().SetPercent(0);
        
    }
    public void SetCarSpeed(GameObject followerGo, double carSpeed)
    {
        followerGo.GetComponent<SplineFollower>().followSpeed = (float)carSpeed;
    }
}
