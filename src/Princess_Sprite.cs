/*
 * Drives the princess's visible sprite. It shows the sprites for tooth attack, threading and seed
 * drop, and returns to Normal when she stops with no action running. It bobs the sprite while
 * walking, and tints and flashes it during hurt phases. Start builds handlers over local state,
 * and LateUpdate runs Walk and Hurt every frame. Draw order uses the princess root's Y, not this
 * child's.
 */
using UnityEngine;

public class Princess_Sprite : MonoBehaviour
{
    public Sprite Normal;
    public Sprite DropsItem;
    public Sprite Threading;
    public Sprite AttackByTooth;

    private SpriteRenderer r;

    private Princess.HurtPhase hurtPhase;
    private System.Action Walk;
    private System.Action Hurt;

    private void Awake()
    {
        r = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        Gameplay.RegisterForDrawingOrder(r, () => Princess.Instance.transform.position.y);

        bool usingTooth = false;
        bool usingThreads = false;
        bool usingSeed = false;

        // The walk bob and the resets are relative to this starting local position.
        Vector3 localPositionInitial = transform.localPosition;

        #region Walking
        bool isWalking = false;

        Princess.Instance.OnWalking += () =>
        {
            isWalking = true;
        };

        Princess.Instance.OnWalkingStop += () =>
        {
            isWalking = false;

            // Princess raises OnWalkingStop every frame while she is still. So Normal returns once
            // no action flag is set, and action sprites persist until then.
            if (!usingTooth && !usingThreads && !usingSeed)
            {
                r.sprite = Normal;
                transform.localPosition = localPositionInitial;
            }
        };

        float walkTimer = 0;

        float walkStepHalfTime = 0.1f;
        float walkStepSize = 0.04f;
        #endregion

        Walk = () =>
        {
            if (!isWalking)
                return;

            walkTimer += Time.deltaTime;

            // One bob cycle lasts 0.2 s. At 0.1 s, t = 0.5 and m flips, so the offset jumps from
            // +0.02 to -0.02. It reaches -0.04 at t = 1, and then the timer resets.
            float t = Mathf.InverseLerp(0, walkStepHalfTime * 2, walkTimer);
            int m = walkTimer >= walkStepHalfTime ? -1 : 1;
            transform.localPosition = new Vector3(localPositionInitial.x, localPositionInitial.y + t * walkStepSize * m);
            if (t == 1)
                walkTimer = 0;
        };

        Princess.Instance.OnHurted += (Princess.HurtPhase s) =>
        {
            hurtPhase = s;
        };

        float hurtTimer = -1;
        Hurt = () =>
        {
            if (hurtPhase == Princess.HurtPhase.Bumping)
            {
                // -1 means no bump has been timed yet.
                if (hurtTimer == -1)
                    hurtTimer = 0;
                hurtTimer += Time.deltaTime;
                var t = Mathf.InverseLerp(0, Princess.Instance.Inputs.HurtBumpTime, hurtTimer);
                // During the first half of the bump the tint is red ramping from 0.5. After the
                // midpoint, green and blue jump to 1. At the end the colour resets to white and
                // the timer to 0 for immunity.
                r.color = new Color(0.5f + t, t > 0.5f ? 1 : 0, t > 0.5f ? 1 : 0, 1);
                if (t == 1)
                {
                    hurtTimer = 0;
                    r.color = new Color(1, 1, 1, 1);
                }
            }
            else if (hurtPhase == Princess.HurtPhase.Immune)
            {
                hurtTimer += Time.deltaTime;
                var t = Mathf.InverseLerp(0, Princess.Instance.Inputs.HurtImmuneTime, hurtTimer);
                // Blinks by parity. For example, t = 0.3 rounds to 3 and is faded, while t = 0.4
                // rounds to 4 and is opaque, giving about five blinks over the immune time.
                if (Mathf.RoundToInt(t * 10) % 2 == 0)
                {
                    r.color = new Color(1, 1, 1, 1);
                }
                else
                {
                    r.color = new Color(1, 1, 1, 0.2f);
                }
            }
        };

        ToothZone.Instance.IsUsingChanged += (bool value) =>
        {
            usingTooth = value;

            // When the tooth attack ends, Normal and the resting position come back at once,
            // whether or not she is walking.
            if (usingTooth)
                r.sprite = AttackByTooth;
            else
            {
                r.sprite = Normal;
                transform.localPosition = localPositionInitial;
            }
        };

        Princess.Instance.OnUsedThreads += () =>
        {
            usingThreads = true;
            // The thread and seed end events only clear the flags; the sprite returns to Normal on
            // the next OnWalkingStop.
            r.sprite = Threading;
        };
        Princess.Instance.OnUsedThreadsEnd += () =>
        {
            usingThreads = false;
        };

        Princess.Instance.OnUsedSeed += () =>
        {
            usingSeed = true;
            r.sprite = DropsItem;
        };
        Princess.Instance.OnUsedSeedEnd += () =>
        {
            usingSeed = false;
        };
    }

    private void LateUpdate()
    {
        Walk();
        Hurt();
    }
}
