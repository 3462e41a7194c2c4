/*
 * Handles the player's trigger contacts, but only after CitySceneManager signals the start of
 * gameplay, and each tag routes to one branch. Block contacts raise OnActionSpawnBlock and hand
 * the block back through Stuff.LeftGamePlay. Obstacle and collectable pooler markers restore their
 * sibling objects and return the parent group. Pickups replay the effects, raise their static
 * event and deactivate. GameButtonController's magnet event sets the magnet flag for
 * magnetDuration seconds, and while it is set, coin-puller triggers attach their coin to this
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlockDetectionScript : MonoBehaviour
{
    public ParticleSystem star, cointext, glow;
    public delegate void ActionCoinCollected();
    public static event ActionCoinCollected OnActionCoinCollected;
    public delegate void ActionMagnetCollected();
    public static event ActionMagnetCollected OnActionMagnetCollected;
    public delegate void ActionPowerCollected();
    public static event ActionPowerCollected OnActionPowerCollected;
    public delegate void ActionSpawnBlock();
    public static event ActionSpawnBlock OnActionSpawnBlock;
    public bool magnet;
    public GameObject PowerUp;
    /// <summary>
    /// Stays false until the gameplay-start event, so every contact before that is ignored.
    /// </summary>
    private bool beginGameplay;
    public AudioSource coin;
    public float magnetDuration = 4f;

    /// <summary>
    /// Cached in Awake from this object's Rigidbody; it is null if the object has none.
    /// </summary>
    public Rigidbody Body { get; private set; }

    private void Awake()
    {
        star.Stop();
        cointext.Stop();
        glow.Stop();
        beginGameplay = false;
        Body = GetComponent<Rigidbody>();
        PowerUp.SetActive(false);
    }

    void OnEnable()
    {
        GameButtonController.OnActionMagnetEffect += MagnetEffect;
        CitySceneManager.OnActionStartGamePlay += BeginGamePlay;
    }

    void OnDisable()
    {
        GameButtonController.OnActionMagnetEffect -= MagnetEffect;
        CitySceneManager.OnActionStartGamePlay -= BeginGamePlay;
    }

    void BeginGamePlay()
    {
        beginGameplay = true;
    }

    void OnTriggerEnter(Collider enteredCollider)
    {
        if (beginGameplay)
        {
            if (enteredCollider.CompareTag("Block"))
            {
                // A static event with no subscribers is null, so invoking it without this check
                // would throw.
                if (OnActionSpawnBlock != null)
                {
                    OnActionSpawnBlock();
                }             
                enteredCollider.GetComponent<Stuff>().LeftGamePlay();
            }
            else if (enteredCollider.CompareTag("ObsPooler"))
            {
                // The marker's parent is the pooled group. Its movement is stopped and every
                // inactive sibling is reactivated, so the group goes back whole.
                enteredCollider.GetComponentInParent<moveObsticleScript>().StopMovingGameObject();
                for (int i = 0; i < enteredCollider.transform.parent.childCount; i++)
                {
                    GameObject child = enteredCollider.transform.parent.GetChild(i).gameObject;
                    if (!child.activeSelf)
                    {
                        child.SetActive(true);
                    }
                }
                enteredCollider.GetComponentInParent<Obstacle>().LeftGamePlay();
            }
            else if (enteredCollider.CompareTag("CollPooler"))
            {
                for (int i = 0; i < enteredCollider.transform.parent.childCount; i++)
                {
                    GameObject child= enteredCollider.transform.parent.GetChild(i).gameObject;
                    // Only coin-tagged siblings are touched. Each one is shown again and reset
                    // through resetCoin, whether or not it was hidden.
                    if (child.CompareTag("coin"))
                    {
                        if (!child.activeSelf)
                        {
                            child.SetActive(true);
                        }
                        child.GetComponent<CoinPullScript>().resetCoin();
                    }
                }
                enteredCollider.GetComponentInParent<Collectables>().LeftGamePlay();
            }
            else if (enteredCollider.CompareTag("Obstacle"))
            {
                enteredCollider.GetComponent<moveObsticleScript>().MoveGameobject();
            }
            else if (enteredCollider.CompareTag("parachute"))
            {
                // The parachute is not disabled; it is moved 6000 units further along z.
                enteredCollider.gameObject.transform.position = new Vector3(enteredCollider.gameObject.transform.position.x, enteredCollider.gameObject.transform.position.y, enteredCollider.gameObject.transform.position.z + 6000);
            }
            else if (enteredCollider.CompareTag("coin"))
            {
                // Stopping before Play restarts the effects from the beginning, even if an earlier
                // pickup's effect is still running.
                star.Stop();
                cointext.Stop(); glow.Stop();
                star.Play();
                cointext.Play(); glow.Play();

                if (OnActionCoinCollected != null)
                {
                    OnActionCoinCollected();
                                      
                }
                coin.Play();
                // Deactivated after the event and the sound, so the coin cannot trigger again
                // until the CollPooler branch reactivates it.
                enteredCollider.gameObject.SetActive(false);
            }
            else if (enteredCollider.CompareTag("magnet"))
            {
               
                star.Stop();
                cointext.Stop(); glow.Stop();
                star.Play();
                cointext.Play(); glow.Play();
                if (OnActionMagnetCollected != null)
                {
                    OnActionMagnetCollected();
                }
                coin.Play();
                enteredCollider.gameObject.SetActive(false);
            }
            else if (enteredCollider.CompareTag("powerUp"))
            {
                star.Stop();
                cointext.Stop(); glow.Stop();
                star.Play();
                cointext.Play(); glow.Play();
                if (OnActionPowerCollected != null)
                {
                    OnActionPowerCollected();
                }
                coin.Play();
                enteredCollider.gameObject.SetActive(false);
            }
            else if (enteredCollider.CompareTag("CoinPuller"))
            {
                if (magnet)
                {
                    // The CoinPullScript on the puller's parent gets this object as its target,
                    // but only while the magnet flag is set.
                    enteredCollider.gameObject.GetComponentInParent<CoinPullScript>().SetPlayer(this.gameObject);
                }
            }
        }
    }

    private void MagnetEffect()
    {
        // Each event starts its own timer and does not extend an earlier one. Example: with a
        // duration of 4 and events at 0 and 3 seconds, the first coroutine clears the flag at 4,
        // and the second clears it again at 7.
        magnet = true;
        StartCoroutine(StopMagnetEffect());
        PowerUp.SetActive(true);
    }

    IEnumerator StopMagnetEffect()
    {
        yield return new WaitForSeconds(magnetDuration);
        magnet = false;
        PowerUp.SetActive(false);
    }
}
