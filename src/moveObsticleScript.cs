/*
 * Sets the body's velocity outright: MoveGameobject drives it along z at speed,
 * StopMovingGameObject halts it, and the side moves set x to ±sideSpeed, keep z and zero y.
 */
using UnityEngine;

public class moveObsticleScript : MonoBehaviour
{
    public float speed = 30f;
    public float sideSpeed = 10f;
    Rigidbody body;

    private void Awake()
    {
        body = GetComponent<Rigidbody>();
    }

    public void MoveGameobject()
    {
        body.velocity = new Vector3(0, 0, speed);
    }

    public void StopMovingGameObject()
    {
        body.velocity = Vector3.zero;
    }

    public void moveObjectRight()
    {
        body.velocity = new Vector3(sideSpeed, 0, body.velocity.z);
    }

    public void moveObjectLeft()
    {
        body.velocity = new Vector3(-sideSpeed, 0, body.velocity.z);
    }
}
