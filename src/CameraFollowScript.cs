/*
 * Keeps this camera behind the player, using offsets and angles from the player's
 * PlayerCameraPositionScript. From Start it follows the player on z only, with x and y held fixed.
 * When gameplay starts, LateUpdate swings the camera along an arc around a point just below the
 * player toward the final offset. It then snaps to the final position and angle and follows again
 * with x at 0. A separate tilt phase eases the yaw toward maxLerpangle and then back to zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraFollowScript : MonoBehaviour
{
    private PlayerCameraPositionScript position;
    public GameObject player;

    /// <summary>
    /// Distance kept behind the player on z while following.
    /// </summary>
    float zOffset;
    float xPosition;
    float yPosition;
    float finalZOffset;
    float finalYOffset;
    float finalXOffset;

    bool panCamera;
    private float _timeStartedLerping;
    /// <summary>
    /// Length of the full lerp timeline in seconds. The pan ends once progress passes 0.5, so it
    /// lasts about 1.75 seconds.
    /// </summary>
    private float timeTakenDuringLerp=3.5f;
    float percentageComplete;
    public float _cameraRotationSpeed = 0.1f;

    public float maxYangle = 20;
    float maxLerpangle ;

    bool tilt;

    private float _timeStartedtilting;
    private float timeTakenDuringTilting=1f;
    float percentageTilt;
    float yAngle;

    private void OnEnable()
    {
        CitySceneManager.OnActionStartGamePlay += BeginGamePlay;
        GameButtonController.OnActionMovePlayer += moveCamera;
    }

    private void OnDisable()
    {
        CitySceneManager.OnActionStartGamePlay -= BeginGamePlay;
        GameButtonController.OnActionMovePlayer -= moveCamera;
    }


    void Start()
    {
        position = player.GetComponent<PlayerCameraPositionScript>();
        this.transform.position = player.transform.position - position.initialcameraPosition;

        xPosition = this.transform.position.x;
        yPosition = this.transform.position.y;
        zOffset = position.initialcameraPosition.z;

        this.transform.eulerAngles = position.initialAngle;


    }

    void LateUpdate()
    {
        if (panCamera)
        {
            // Progress is computed inside this branch, so the snap happens on the frame after it
            // passes 0.5.
            if (percentageComplete < 0.5f)
            {
                Vector3 center = player.transform.position;
                center -= new Vector3(0f, 1f, 0f); 

                Vector3 riseRelCenter = transform.position;
                Vector3 setRelCenter = (player.transform.position - position.finalCameraPosition);

                // Slerp works on directions from the pivot, so both ends are made relative to
                // center, and center is added back afterwards.
                riseRelCenter -= center;
                setRelCenter -= center;

                float timeSinceStarted= Time.time - _timeStartedLerping;
                percentageComplete = timeSinceStarted / timeTakenDuringLerp;

                // The start point is the camera's current position each frame, so progress
                // compounds; at one second each step covers about 0.29 of the remaining arc.
                Vector3 slerpedPosition = Vector3.Slerp(riseRelCenter, setRelCenter, percentageComplete);
                slerpedPosition += center;

                // Clamps z so the camera never trails the player by more than the final z offset.
                if(player.transform.position.z - transform.position.z > position.finalCameraPosition.z)
                {
                    slerpedPosition = new Vector3(slerpedPosition.x, slerpedPosition.y, player.transform.position.z - position.finalCameraPosition.z);
                }

                transform.position = slerpedPosition;
              
                transform.LookAt(player.transform);
                // Pitch eases at twice the positional rate and is floored at finalAngle.x. The
                // comparison uses raw Euler degrees in the range 0 to 360.
                float x = Mathf.LerpAngle(transform.rotation.eulerAngles.x, position.finalAngle.x, percentageComplete*2f);
                if(x < position.finalAngle.x)
                {
                    x = position.finalAngle.x;
                }
                transform.eulerAngles = new Vector3(x, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);

            }
            else
            {
                // Snaps to the exact final pose and hands control back to followPlayer.
                xPosition = 0;
                yPosition = player.transform.position.y - position.finalCameraPosition.y;
                zOffset = position.finalCameraPosition.z;
                this.transform.eulerAngles = position.finalAngle;
                followPlayer();
                panCamera = false;
            }
            
        }
        else
        {
            followPlayer();
        }

        if (tilt)
        {
            // Progress grows with elapsed time over timeTakenDuringLerp. If progress reaches 0.4
            // with yaw still above 1 degree, the target becomes 0 and the timer restarts, so the
            // camera swings back. Once yaw is within 1 degree, it is zeroed and the tilt ends.
            if (percentageTilt < 0.4f)
            {
                float timeSinceStarted = Time.time - _timeStartedtilting;
                percentageTilt = timeSinceStarted / timeTakenDuringLerp;

                yAngle=Mathf.LerpAngle(this.transform.eulerAngles.y, maxLerpangle, percentageTilt);
                this.transform.eulerAngles = new Vector3(this.transform.rotation.eulerAngles.x, yAngle, this.transform.rotation.eulerAngles.z);
            }
            else if(yAngle>1f)
            {
                timeTakenDuringTilting = 0.1f;
                _timeStartedtilting = Time.time;
                maxLerpangle = 0f;
                percentageTilt = 0f;
            }
            else
            {
                percentageTilt = 0f;
                tilt = false;             
                this.transform.eulerAngles = new Vector3(this.transform.rotation.eulerAngles.x, 0, this.transform.rotation.eulerAngles.z);
            }
            
        }
    }

    public void BeginGamePlay()
    {
        // Unity's null check skips the pan setup if this camera component has already been
        // destroyed.
        if (this != null)
        {
            panCamera = true;
            _timeStartedLerping = Time.time;
        }
    }

    void followPlayer()
    {
        // Only z tracks the player; x and y use the stored values.
        this.transform.position = new Vector3(xPosition, yPosition, player.transform.position.z - zOffset);
    }

    public void moveCamera(bool toRight)
    {
    }
}
