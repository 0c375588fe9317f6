/*
 * Enables this collider when the princess uses a seed. A coroutine disables it on a fixed 3-second
 * tick. The tick is not aligned to the seed use, so the collider stays on for anywhere from nearly
 * 0 up to 3 seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Princess_SeedDropZone : MonoBehaviour
{
    private Collider2D col;

    private void Awake()
    {
        col = GetComponent<Collider2D>();
    }

    private void Start()
    {
        Princess.Instance.OnUsedSeed += () =>
        {
            col.enabled = true;
        };

        StartCoroutine(DisableColliderIfActive());
    }

    private IEnumerator DisableColliderIfActive()
    {
        while (true)
        {
            if (col.enabled)
                col.enabled = false;
            yield return new WaitForSeconds(3f);
        }
    }
}
