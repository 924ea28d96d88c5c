/*
 * On Start, the elevator orders its stops from lowest to highest world y and gives each stop a
 * reference back to this elevator.
 */
using System;
using UnityEngine;

public class Elevator : MonoBehaviour
{
    public ElevatorStop[] stops;
    [HideInInspector]
    public int id;
    public GameObject ElevatorBox;

    private void Awake()
    {
    }

    private void Start()
    {
        if (stops != null)
        {
            // The y difference is truncated to an int, so stops less than one unit apart compare
            // as equal; for example, y values of 2.0 and 2.7 give (int)(-0.7) = 0.
            Array.Sort(stops, (ElevatorStop s0, ElevatorStop s1) => (int)(s0.transform.position.y - s1.transform.position.y));
            Array.ForEach<ElevatorStop>(stops, delegate (ElevatorStop stop)
            {
                stop.elevator = this;
            });
        }
    }
}
