/*
 * Moves the object forward in its local space by acceleration units per second. It raises
 * acceleration by 1 every frame until it reaches maxSpeed.
 */
using UnityEngine;

public class CarControllerTestScript : MonoBehaviour
{
    Rigidbody player;


    public float xVelocity;
    public float yVelocity;
    public float maxVelocity;
    float gameMaxVelocity;

    public float zVelocity = 20f;
    public float acceleration = 5;
    public float maxSpeed=200;
    public float zFinalVelocity = 2000;
    public float zRetardation = -500f;


    public float velAmt = 3;
    // Use this for initialization
    void Start()
    {
        player = GetComponent<Rigidbody>();
        gameMaxVelocity = 200f;

    }

    // Update is called once per frame
    void Update()
    {
        transform.Translate(0, 0, acceleration * Time.deltaTime);
        // The increase happens once per frame, so at 60 fps it climbs from 5 to 200 in about 3.25
        // seconds.
        if(acceleration < maxSpeed)
        {
            acceleration+=1;
        }

    }

    
}
