/*
 * Each frame moves the coin toward the player given to SetPlayer, at most pullSpeed units per
 * second; resetCoin clears that player and restores the local position recorded in Awake.
 */
using UnityEngine;

public class CoinPullScript : MonoBehaviour
{
    public float pullSpeed = 300f;
    GameObject player;
    Vector3 place;

    private void Awake()
    {
        place = transform.localPosition;
    }

    void Update()
    {
        if (player != null)
        {
            transform.position = Vector3.MoveTowards(transform.position, player.transform.position, pullSpeed * Time.deltaTime);
        }
    }

    public void SetPlayer(GameObject player)
    {
        this.player = player;
    }

    public void resetCoin()
    {
        player = null;
        transform.localPosition = place;
    }
}
