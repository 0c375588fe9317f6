/*
 * Runs the tooth attack hitbox. When the princess uses the tooth, it raises IsUsingChanged(true),
 * enables its collider on the next Update and keeps it on for 0.5 seconds. It then raises
 * IsUsingChanged(false). Princess and Princess_Sprite subscribe to this change to block movement
 * and swap sprites. The collider starts disabled.
 */
using System;
using UnityEngine;

public class ToothZone : MonoBehaviour
{
    public static ToothZone Instance;

    public Action<bool> IsUsingChanged;

    private float activeTime = 0.5f;
    private Collider2D col;
    private Action ProcessUsing;

    private void Awake()
    {
        Instance = this;
        col = GetComponent<Collider2D>();
        col.enabled = false;
    }

    private void Start()
    {
        float timer = 0;
        bool isUsing = false;

        ProcessUsing = () =>
        {
            // While idle, the collider is forced off every frame.
            if (!isUsing)
            { col.enabled = false; return; }

            if (!col.enabled)
            {
                timer = 0;
                col.enabled = true;
            }
            if (col.enabled)
                timer += Time.deltaTime;

            // InverseLerp clamps to 1 once the timer reaches 0.5, about 30 frames at 60 fps. The
            // collider stays on until the next Update turns it off.
            if (Mathf.InverseLerp(0, activeTime, timer) == 1)
            {
                isUsing = false;
                IsUsingChanged(false);
            }
        };

        Princess.Instance.OnUsedTooth += () =>
        {
            isUsing = true;
            timer = 0;
            // Raised synchronously, so subscribers must be attached before the first tooth use.
            IsUsingChanged(true);
        };
    }

    private void Update()
    {
        ProcessUsing();
    }
}
