/*
 * Moves cars toward waypoints that are this object's children, with one coroutine per car. A car
 * keeps moving only while its entry is in the cars list, which RemoveCar edits and each coroutine
 * checks every frame. Pressing A spawns a test car at speed 6.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//singleton
public class PathManager : MonoBehaviour
{
    public static PathManager instance;

    List<Car> cars = new List<Car>();

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        //get all the  waypoints iside/childs of path
        waypoints = GetComponentsInChildren<Transform>().ToList().FindAll(x => x != transform).ToArray();
    }

    [HideInInspector]
    public Transform[] waypoints;
    public GameObject testCar;
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            //test code, added by pressing A
            GameObject testCarGo= Instantiate(testCar);
            AddCarToRoad(testCarGo, 6);
        }
    }

    /// <summary>
    /// Pairs a car object with its speed; the coroutine tracks this same instance, so IndexOf finds
    /// it by reference.
    /// </summary>
    public class Car
    {
        public GameObject carGO;
        public float speed;

        public Car(GameObject car, float speed)
        {
            carGO = car;
            this.speed = speed;
        }
    }


    public void AddCarToRoad(GameObject car, double carSpeed)
    {
        Car realCar = new Car(car, (float)carSpeed);
        cars.Add(realCar);
        StartCoroutine(MoveLoop(realCar));
    }
    public void RemoveCar(GameObject CargO)
    {
        foreach (Car car in cars)
        {
            if (car.carGO == CargO)
            {
                // The break right after Remove leaves the foreach before the changed list is
                // enumerated again.
                cars.Remove(car);
                break;
            }
        }

 
    }

    IEnumerator MoveLoop(Car car)
    {
        int currentPoint = 0;
        // The loop ends on the first frame after RemoveCar has taken the entry out.
        while (cars.IndexOf(car) != -1)
        {
            //find rotation by hit point
            Vector3 dir = (waypoints[currentPoint].position - car.carGO.transform.position).normalized;
            // Subtracting 90 aims the car's up axis at the waypoint: a point straight to the right
            // gives angle 0 and a Z rotation of -90.
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            Quaternion rotation = new Quaternion();
            rotation.eulerAngles = new Vector3(0, 0, angle - 90);
            // Using speed times deltaTime as the slerp factor makes faster cars turn more sharply.
            car.carGO.transform.rotation = Quaternion.Slerp(car.carGO.transform.rotation, rotation, car.speed * Time.deltaTime);

            //move the car
            car.carGO.transform.position += car.carGO.transform.up * car.speed * Time.deltaTime;

            //check waypoints reached
            if(Vector3.Distance(car.carGO.transform.position, waypoints[currentPoint].position) < car.speed/10)
            {
                // Arrival counts within speed/10 units, so speed 6 gives 0.6; after the last
                // waypoint the index wraps to 0.
                currentPoint = (currentPoint + 1) % waypoints.Length; 
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
