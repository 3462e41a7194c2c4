/*
 * Runs the player car in a lane runner. It moves forward with a Rigidbody force capped at
 * gameMaxVelocity and eases x between three lanes when move events arrive. It crashes into objects
 * tagged Car, which raises the static game-over event, and a power-up raises the force and the cap
 * for a while. Code outside this class calls callOnEnable to subscribe the handlers. BeginGamePlay
 * then sets the play speeds and turns on play after a delay, and AttemptMove does nothing until
 * play is set. zVelocity and gameMaxVelocity are written by the start, power-up, power-up end and
 * crash paths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarControllerScript : MonoBehaviour
{
    Rigidbody player;


    public float xVelocity;
    public float yVelocity;
    public float maxVelocity;
    float gameMaxVelocity;

    public float zVelocity = 20f;
    public float zFinalVelocity = 2000;
    public float zRetardation = -500f;


    public float velAmt = 3;
    float velinit;
    public float maxAngle = 30;

    float turnangle;
    public float hitAngle;

    public delegate void ActionGameOver();
    public static event ActionGameOver OnActionGameOver;

    float initialPosition;
    float finalPosition;


    bool play;
    public Animator anim;

    int fadeId = 5;

    int moveLeft = Animator.StringToHash("moveLeft");
    int moveRight = Animator.StringToHash("moveRight");

    public void callOnEnable()
    {
        CitySceneManager.OnActionStartGamePlay += BeginGamePlay;
        GameButtonController.OnActionMovePlayer += AttemptMove;
        GameButtonController.OnActionpowerUpEffect += PowerUpEffect;
    
    // The color script on body subscribes through the same call, so body must be assigned before
    // this runs.
    body.GetComponent<ChangeMaterialColorScript>().callOnEnable();
}

public void callOnDisable()
{
    CitySceneManager.OnActionStartGamePlay -= BeginGamePlay;
    GameButtonController.OnActionMovePlayer -= AttemptMove;
    GameButtonController.OnActionpowerUpEffect -= PowerUpEffect;
    body.GetComponent<ChangeMaterialColorScript>().callOnDisable();
}

private void OnEnable()
{


}

private void OnDisable()
{
    // This removes only the start and move handlers; the power-up and color handlers are removed
    // through callOnDisable.
    CitySceneManager.OnActionStartGamePlay -= BeginGamePlay;
    GameButtonController.OnActionMovePlayer -= AttemptMove;
}
private Vector2 touchOrigin = -Vector2.one;
public float swipeDistance = 20;
float playerPositionX;
// Use this for initialization

bool swiped;

private void Start()
{
    fadeId = Shader.PropertyToID("_FadeAmount");
    player = GetComponent<Rigidbody>();
    rightPosition = centralPosition + swipeDistance;
    leftPosition = centralPosition + swipeDistance;
    velinit = velAmt;
    wheelVelAmt = velAmt / 2;
    gameMaxVelocity = 50f;
    play = false;

//power up
    gameOver = false;
    QuadLight1.SetActive(false);
    for (int i = 0; i < Trail.Length; i++)
    {
        Trail[i].SetActive(false);
    }
       

        // The wait is built once from powerUpDuration, so changing the duration after Start has no
        // effect.
        powerUpTime = new WaitForSeconds(powerUpDuration);
    //power up
}

float centralPosition;
float rightPosition;
float leftPosition;

public Transform frontLeftWheel, frontRightWheel, rearLeftWheel, rearRightWheel, leftMudGaurd, rightMudGaurd;
public float WheelYRotation, maxYRotation;
public float wheelvelocity = 200f, coinspeed = 1000f;
float wheelVelAmt;

public void BeginGamePlay()
{
    // Unity's overloaded null check is true for a destroyed component, so this guards static-event
    // handlers that are still subscribed after destruction.
    if (this != null)
    {
        gameMaxVelocity = maxVelocity;
        zVelocity = zFinalVelocity;
        QuadLight1.SetActive(true);
        StartCoroutine(StartPlaying());
    }
    }

void Update()
{

    if (swiped)
    {
        Vector3 pos = player.position;
        // With velAmt 3 and a frame time of 0.016, x closes about 4.8% of the remaining gap each
        // frame, then snaps to the target once within 0.5.
        pos.x = Mathf.Lerp(pos.x, finalPosition, velAmt * Time.deltaTime);
        if (Mathf.Abs(finalPosition - pos.x) < 0.5f)
        {
            pos.x = finalPosition;
            WheelYRotation = 0;
            swiped = false;
        }
        player.position = pos;
        WheelYRotation = Mathf.Lerp(WheelYRotation, 0, wheelVelAmt * Time.deltaTime);

        frontLeftWheel.transform.eulerAngles = new Vector3(frontLeftWheel.eulerAngles.x, WheelYRotation, 0);
        frontRightWheel.transform.eulerAngles = new Vector3(frontRightWheel.eulerAngles.x, WheelYRotation, 0);
        if (leftMudGaurd != null)
        {
            leftMudGaurd.transform.eulerAngles = new Vector3(leftMudGaurd.eulerAngles.x, WheelYRotation, 0);
            rightMudGaurd.transform.eulerAngles = new Vector3(rightMudGaurd.eulerAngles.x, WheelYRotation, 0);
        }
        fadeId = 0;
    }
    fadeId = 5;

    if (play)
    {
        // Over the cap, the velocity is replaced by a pure forward value at the cap, which also
        // drops any x and y motion.
        if(player.velocity.z > gameMaxVelocity)
        {
            player.velocity = new Vector3(0, 0, gameMaxVelocity);
        }
        else
        {
                player.AddForce(transform.forward * zVelocity * Time.deltaTime, ForceMode.Acceleration);
        }
            

            // velAmt equals velinit only before this boost, so it happens at most once: velAmt 3
            // becomes 5 and wheelVelAmt 2.5.
            if (player.velocity.z > 900 && velAmt == velinit)
        {
            velAmt += 2;
            wheelVelAmt = velAmt / 2;
        }

        frontLeftWheel.Rotate(wheelvelocity * Time.deltaTime, 0, 0);
        frontRightWheel.Rotate( wheelvelocity * Time.deltaTime, 0, 0);
        rearLeftWheel.Rotate( wheelvelocity * Time.deltaTime, 0, 0);
        rearRightWheel.Rotate( wheelvelocity * Time.deltaTime, 0, 0);

    }

}
void AttemptMove(bool toRight)
{
    if (this != null)
    {
        if (play)
        {
            swiped = true;
            initialPosition = transform.position.x;

            if (toRight)
            {
                // The lanes sit at -swipeDistance, 0 and +swipeDistance. With swipeDistance 20,
                // moving right from x -20 goes to 0, and from 0 or 20 goes to 20.
                if (Mathf.Floor(initialPosition) < -2)
                {
                    finalPosition = 0;
                }
                else
                {
                    finalPosition = swipeDistance;

                }
                WheelYRotation = maxYRotation;
            }
            else
            {
                // This mirrors the right move: with swipeDistance 20, moving left from 20 goes to
                // 0, and from 0 or -20 goes to -20.
                if (Mathf.Floor(initialPosition) > 2)
                {
                    finalPosition = 0;
                }
                else
                {
                    finalPosition = -1 * swipeDistance;

                }

                WheelYRotation = -maxYRotation;
            }

        }
    }
}

IEnumerator StartPlaying()
{
    yield return Names.waitOneSec;
    play = true;
}

private void OnCollisionEnter(Collision collision)
{
    if (gameOver == false)
    {
        if (collision.gameObject.tag == "Car")
        {
            // The obstacle is pushed away on the side it was hit from, and the crash animation
            // plays toward that side.
            if (collision.gameObject.transform.position.x < transform.position.x)
            {
                collision.gameObject.GetComponentInParent<moveObsticleScript>().moveObjectRight();
                anim.SetTrigger("crashLeft");

            }
            else
            {
                collision.gameObject.GetComponentInParent<moveObsticleScript>().moveObjectLeft();
                anim.SetTrigger("crashRight");
            }
                
            // Invoking an event with no subscribers would throw, so the null check is required.
            if (CarControllerScript.OnActionGameOver != null)
            {
                CarControllerScript.OnActionGameOver();
            }

            foreach(GameObject t in Trail)
            {
                t.SetActive(false);
            }
            crash.Play();
                gameMaxVelocity = 100;
                // gameOver makes every later collision do nothing.
                gameOver = true;
        }
    }
}

//power up

public AudioSource crash, powerUpAudio;
public GameObject QuadLight1;
public GameObject[] Trail;
public GameObject body;

private bool powerUp;
public int powerUpDuration = 2;
public WaitForSeconds powerUpTime;

bool gameOver;

private void PowerUpEffect()
{
    if (this != null)
    {
        // While a power-up is active, another pickup is ignored and does not extend it.
        if (powerUp ==false) {
            powerUp = true;
            gameMaxVelocity = 8000;
            zVelocity = 20000;

            if (Trail.Length > 0)
            {
                for (int i = 0; i < Trail.Length; i++)
                {
                    Trail[i].SetActive(true);
                }
            }
            
                

                powerUpAudio.Play();

            StartCoroutine(FinishPowerUp());


        }
    }
    
}

IEnumerator FinishPowerUp()
{
    // After the wait, the speeds from BeginGamePlay are restored, including when a crash has set
    // the cap to 100 in the meantime.
    yield return powerUpTime;
    powerUp = false;

    gameMaxVelocity = maxVelocity;
    zVelocity = zFinalVelocity;
    for (int i = 0; i < Trail.Length; i++)
    {
        Trail[i].SetActive(false);
    }

    
        powerUpAudio.Stop();
}
}
