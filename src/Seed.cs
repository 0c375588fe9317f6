using System;
using UnityEngine;

/// <summary>
/// The seed item the bird eats from. Using it drops it at the princess's drop spot, and DropEnded
/// fires once the drop time is over.
/// </summary>
public class Seed : MonoBehaviour
{
    public static Seed Instance { get; private set; }

    public Action DropEnded;

    private float dropTime = 0.5f;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        Princess.Instance.OnUsedSeed += () =>
        {
            transform.position = Princess.Instance.ItemDropZone.position;
            StartCoroutine(Drop());
        };
    }

    private System.Collections.IEnumerator Drop()
    {
        yield return new WaitForSeconds(dropTime);
        DropEnded();
    }
}
