/*
 * Only holds two camera position and angle pairs; it has no behaviour.
 */
using UnityEngine;

public class PlayerCameraPositionScript : MonoBehaviour
{
    public Vector3 initialcameraPosition, initialAngle;
    public Vector3 finalCameraPosition, finalAngle;
}
