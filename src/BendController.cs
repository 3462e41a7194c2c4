/*
 * Pushes bend values to global shader properties every frame, taken from the serialized x, y and
 * falloff fields and the CurveOrigin position. Once CitySceneManager raises its gameplay-start
 * event, BeginGamePlay starts a coroutine that waits a random delay, records x and sets
 * changeBend. Update then moves x at one unit per second until its magnitude is back at maxXBend,
 * and then schedules the next delay, so the horizontal bend keeps swinging between the two signs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs in edit mode as well, so the bend is visible in the Scene view without entering play.
/// </summary>
[ExecuteInEditMode]
public class BendController : MonoBehaviour
{
    public Transform CurveOrigin;
    [Range(-500f, +500f)]
    [SerializeField] private float x;
    [Range(-500f, +500f)]
    [SerializeField] private float y;
    [Range(0.0f, 50.0f)]
    [SerializeField] private float falloff;
    private int bendAmountId;
    private int bendOriginId;
    private int bendFalloffId;

    private Vector2 bendAmount = Vector2.zero;
    private float maxXBend;
    private bool changeBend;
    private float startingXvalue;

    private void OnEnable()
    {
        CitySceneManager.OnActionStartGamePlay += BeginGamePlay;
    }
    private void OnDisable()
    {
        CitySceneManager.OnActionStartGamePlay -= BeginGamePlay;
    }


    void Start()
    {
        bendAmountId = Shader.PropertyToID("_BendAmount");
        bendOriginId = Shader.PropertyToID("_BendOrigin");
        bendFalloffId = Shader.PropertyToID("_BendFalloff");
        // The limit for the swing is the magnitude of x at start; with x at 0 each cycle stops
        // after a single frame's step.
        maxXBend = Mathf.Abs(x);
    }
    public void BeginGamePlay()
    {
        // Unity's overloaded null check skips the coroutine if this component has already been
        // destroyed while still subscribed to the static event.
        if (this != null)
        {
            StartCoroutine(StartChanging());
        }
    }



    void Update()
    {
        if (changeBend)
        {
            // Example: x starts at -3, so maxXBend is 3; x rises through 0 and stops at +3 after
            // about 6 seconds, and the next cycle falls back to -3.
            if (startingXvalue < 0)
            {
                x += 1f * Time.deltaTime;
            }
            else
            {
                x -= 1f * Time.deltaTime;
            }
            if (Mathf.Abs(x) >= maxXBend)
            {
                changeBend = false;
                StartCoroutine(StartChanging());
            }
        }

        bendAmount.x = x;
        bendAmount.y = y;
        Shader.SetGlobalVector(bendAmountId, bendAmount);
        Shader.SetGlobalVector(bendOriginId, CurveOrigin.position);
        Shader.SetGlobalFloat(bendFalloffId, falloff);
    }

    IEnumerator StartChanging()
    {
        // The float overload gives a wait of 8 to 20 seconds.
        yield return new WaitForSeconds(Random.Range(8f, 20));
        startingXvalue = x;
        changeBend = true;
    }
}
