/*
 * Exposes prefab references assigned in the Inspector, such as the silkworm transform, through a
 * static Instance set in Awake.
 */
using UnityEngine;

public class Prefabs : MonoBehaviour
{
    public static Prefabs Instance { get; private set; }

    [Header("Game objects")]
    public Transform Silkworm;

    private void Awake()
    {
        Instance = this;
    }
}
