/*
 * Hides the first child of any coin, magnet or power-up object that enters this trigger, while the
 * object itself stays active and can still reach the player's own trigger.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AiCoinDetectionScript : MonoBehaviour
{
    private void OnTriggerEnter(Collider enteredCollider)
    {
        if (enteredCollider.gameObject.CompareTag("coin") || enteredCollider.gameObject.CompareTag("magnet") || enteredCollider.gameObject.CompareTag("powerUp"))
        {
            // Only child index 0 is hidden, and a tagged object with no children makes GetChild
            // throw.
            enteredCollider.gameObject.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    private void OnTriggerExit(Collider enteredCollider)
    {
    }

    private IEnumerator ActivateGameObject(GameObject collect)
    {
        yield return new WaitForSeconds(0.2f);
        collect.SetActive(true);
    }
}
