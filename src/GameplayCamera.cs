/*
 * Makes the camera follow the princess in LateUpdate, after her movement for the frame. It copies
 * her X and Y and keeps the camera's own Z.
 */
using UnityEngine;

public class GameplayCamera : MonoBehaviour
{
    private Transform target;

    private void Start()
    {
        target = Princess.Instance.transform;
    }

    private void LateUpdate()
    {
        if (target != null)
            transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
    }
}
