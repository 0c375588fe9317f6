using System;
using UnityEngine;

/// <summary>
/// Marks where the bird or the prince starts. Bird and Prince subscribe in Awake; the zone raises
/// its event with its own position in Start, then empties it, so a loaded scene keeps no handler
/// of the destroyed objects of the one before.
/// </summary>
public class StartZone : MonoBehaviour
{
    public static Action<Vector3> OnBirdStart;
    public static Action<Vector3> OnPrinceStart;

    public bool IsPrinceStart;

    private void Start()
    {
        if (IsPrinceStart)
        {
            OnPrinceStart(transform.position);
            OnPrinceStart = null;
        }
        else
        {
            OnBirdStart(transform.position);
            OnBirdStart = null;
        }
    }
}
