/*
 * Controls the player's princess. She moves a Rigidbody2D with accelerated velocity from the input
 * axes and stops against "Bounds"-layer colliders, during item actions and during hurt knockback.
 * She holds two item slots and tracks HP through a knockback-then-immunity cycle. Most logic is
 * built in Start as lambdas closing over local state, and Update, FixedUpdate and LateUpdate only
 * invoke those lambdas. Other components react by subscribing to her public Action fields. Start
 * needs Gameplay.Instance, ToothZone.Instance and Seed.Instance to be set already.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;


public class Princess : MonoBehaviour
{
    public static Princess Instance { get; private set; }

    public Transform ItemDropZone;
    public Action OnUsedTooth;
    public Action OnUsedToothEnd;

    public Action OnUsedThreads;
    public Action OnUsedThreadsEnd;

    public Action OnWalking;
    public Action OnWalkingStop;

    public Action OnUsedSeed;
    public Action OnUsedSeedEnd;

    public Action<HurtPhase> OnHurted;

    private Rigidbody2D rb;
    private Collider2D col;
    private Item itemPrimary;
    private Item itemSecondary;
    /// <summary>
    /// Built in InitInventory, this decides what the Use Item input does for each item type.
    /// </summary>
    private Action<Item, float> ProcessItem;
    public Action<Item> Take;
    public Action<Item> Lost;
    public Action<Item> OnTakeItem;
    public Action<Item> OnLostItem;
    /// <summary>
    /// Holds the velocity in units per second. HorizontalShift and VerticalShift update it each
    /// physics step, and LateUpdate reads it for facing and walking events.
    /// </summary>
    private Vector2 v;
    private Func<float, Vector3> HorizontalShift;
    private Func<float, Vector3> VerticalShift;
    /// <summary>
    /// Advances the hurt phases and moves the transform directly while bumping; it always returns
    /// zero.
    /// </summary>
    private Func<Vector3> HurtShift;
    /// <summary>
    /// Takes the position of the hurting object; it does nothing unless hurtPhase is None.
    /// </summary>
    public Action<Vector3> DoHurted;
    private Action DoCheckBounds;
    private Action ProcessPlayerInput;

    public PrincessInputs Inputs = new PrincessInputs();

    /// <summary>
    /// Public so that Princess_Foots can skip damage while a hurt phase is running.
    /// </summary>
    public HurtPhase hurtPhase;

    private void Awake()
    {
        Instance = this;
        rb = GetComponent<Rigidbody2D>();
        col = GetComponent<BoxCollider2D>();
    }

    private void Start()
    {
        // InitMovements creates the shift and hurt lambdas used by FixedUpdate. InitKeys creates
        // ProcessPlayerInput used by Update. InitInventory creates ProcessItem, Take and Lost.
        InitMovements();
        InitKeys();
        InitInventory();
    }

    private void Update()
    {
        // Runs every frame, so the edge detection in AxisPressed sees each frame's axis value.
        ProcessPlayerInput();
    }

    private void FixedUpdate()
    {
        float inputHorizontalAxis = Input.GetAxisRaw("Horizontal");
        float inputVerticalAxis = Input.GetAxisRaw("Vertical");

        Vector3 shift = HorizontalShift(inputHorizontalAxis)
            + VerticalShift(inputVerticalAxis)
            + HurtShift();

        // The shift is a velocity, so it is scaled by the fixed step. For example, v.x = 5 with a
        // step of 0.02 moves 0.1 units.
        rb.MovePosition(rb.transform.position + shift * Time.fixedDeltaTime);
    }

    private void LateUpdate()
    {
        Platforming.DoUpdateDirection(Instance.V.x, transform);
        // One of the two events is raised every frame, not only when walking starts or stops, so
        // handlers must tolerate repeats.
        if (v.x != 0 || v.y != 0)
        {
            OnWalking();
        }
        else
        {
            OnWalkingStop();
        }
    }

    private void OnInputSwithItems()
    {
        // A swap needs at least one item and is refused while threads or tooth are in use. For
        // example, Seed and Empty become Empty and Seed.
        if (ItemPrimary != Item.Empty || ItemSecondary != Item.Empty)
        {
            if (!Gameplay.Instance.PrincessUsesThread && !Gameplay.Instance.PrincessUsesTooth)
            {
                var switcher = ItemPrimary;
                ItemPrimary = ItemSecondary;
                ItemSecondary = switcher;
            }
        }
    }

    private void OnInputUseItem(float axis)
    {
        // Only the primary slot's item is ever used.
        if (ItemPrimary != Item.Empty)
        {
            ProcessItem(ItemPrimary, axis);
        }
    }

    public Item ItemPrimary
    {
        get { return itemPrimary; }
        set
        {
            itemPrimary = value;
            // Mirrors the enum name into the Item1 text, so Gameplay.Instance must exist before
            // any assignment.
            Gameplay.Instance.Item1.text = value.ToString();
        }
    }

    public Item ItemSecondary
    {
        get { return itemSecondary; }
        set
        {
            itemSecondary = value;
            Gameplay.Instance.Item2.text = value.ToString();
        }
    }

    private void InitInventory()
    {
        // These flags are captured by ProcessItem and updated by the subscriptions below.
        bool toothIsUsing = false;
        bool seedIsUsing = false;

        ProcessItem = (Item i, float axis) =>
        {
            // The tooth starts an attack unless one is running; ToothZone then times the attack
            // and reports its end.
            if (i == Item.Tooth && !toothIsUsing)
            {
                OnUsedTooth();
            }
            else if (i == Item.Threads && !toothIsUsing && !seedIsUsing)
            {
                // Threads stay active while the Use Item axis is exactly 1; any other value,
                // including release, ends them.
                if (axis == 1)
                    OnUsedThreads();
                else
                    OnUsedThreadsEnd();
            }
            else if (i == Item.Seed && !toothIsUsing)
            {
                // The seed is consumed: the secondary item moves up and the secondary slot
                // empties. For example, Seed and Tooth become Tooth and Empty.
                ItemPrimary = ItemSecondary;
                ItemSecondary = Item.Empty;
                OnUsedSeed();
                Lost(Item.Seed);
            }
        };

        ToothZone.Instance.IsUsingChanged += (toothUseState) =>
        {
            toothIsUsing = toothUseState;
        };

        // Seed use counts as ongoing until Seed reports DropEnded, which also raises
        // OnUsedSeedEnd.
        OnUsedSeed += () =>
        {
            seedIsUsing = true;
        };

        Seed.Instance.DropEnded += () =>
        {
            OnUsedSeedEnd();
            seedIsUsing = false;
        };

        // An item fills the first empty slot. With both slots full, the item is ignored and
        // OnTakeItem is not raised.
        Take = (Item i) =>
        {
            if (ItemPrimary == Item.Empty)
            {
                ItemPrimary = i;
                OnTakeItem(i);
            }
            else if (ItemSecondary == Item.Empty)
            {
                ItemSecondary = i;
                OnTakeItem(i);
            }
        };

        // Only reports the loss; the caller has already changed the slots.
        Lost = (Item i) =>
        {
            OnLostItem(i);
        };
    }


    public Vector2 V
    {
        get { return v; }
    }

    private void InitMovements()
    {
        int layerBoundsMask = LayerMask.GetMask("Bounds");
        float probeIndent = 0.05f;
        // Each function returns the point of the collider's bounds closest to one screen corner in
        // world space. While that screen corner lies outside the box, this is the box's matching
        // corner.
        Func<Vector3> pTopLeft = () => col.bounds.ClosestPoint(Camera.main.ViewportToWorldPoint(new Vector3(0, 1)));
        Func<Vector3> pTopRight = () => col.bounds.ClosestPoint(Camera.main.ViewportToWorldPoint(new Vector3(1, 1)));
        Func<Vector3> pBottomLeft = () => col.bounds.ClosestPoint(Camera.main.ViewportToWorldPoint(new Vector3(0, 0)));
        Func<Vector3> pBottomRight = () => col.bounds.ClosestPoint(Camera.main.ViewportToWorldPoint(new Vector3(1, 0)));
        bool boundedBelow = false;
        bool boundedLeft = false;
        bool boundedRight = false;
        bool boundedAbove = false;
        // Each probe spans two corners of one side, offset 0.05 units outward, and finds only
        // "Bounds"-layer colliders.
        Func<Transform> getBoundAbove = () => Platforming.Probe(pTopLeft(), pTopRight(), new Vector3(0, probeIndent), layerBoundsMask);
        Func<Transform> getBoundBelow = () => Platforming.Probe(pBottomLeft(), pBottomRight(), new Vector3(0, -probeIndent), layerBoundsMask);
        Func<Transform> getBoundLeft = () => Platforming.Probe(pTopLeft(), pBottomLeft(), new Vector3(-probeIndent, 0), layerBoundsMask);
        Func<Transform> getBoundRight = () => Platforming.Probe(pTopRight(), pBottomRight(), new Vector3(probeIndent, 0), layerBoundsMask);

        bool toothIsUsed = false;
        // The end of a tooth attack is turned into OnUsedToothEnd here; the start is raised by
        // ProcessItem.
        ToothZone.Instance.IsUsingChanged += (value) =>
        {
            toothIsUsed = value;
            if (!value)
                OnUsedToothEnd();
        };

        // UpdateBounds refreshes these flags only every 0.5 seconds, so they can lag movement by
        // up to that long.
        DoCheckBounds = () =>
        {
            boundedLeft = getBoundLeft() != null;
            boundedRight = getBoundRight() != null;
            boundedAbove = getBoundAbove() != null;
            boundedBelow = getBoundBelow() != null;
        };

        HorizontalShift = (float inputAxis) =>
        {
            // A blocked step stores 0 in v.x. On the next step the directional checks then fail,
            // so Platforming.Move runs again starting from zero.
            var isBlockMove = (v.x > 0 && boundedRight)
                || (v.x < 0 && boundedLeft)
                || hurtPhase == HurtPhase.Bumping
                || toothIsUsed
                || Gameplay.Instance.PrincessUsesThread
                || Gameplay.Instance.PrincessUsesSeed;

            var newValue = isBlockMove ? 0 : Platforming.Move(inputAxis, v.x, Inputs.Speed, Inputs.Acceleration, Inputs.Deceleration);
            v.x = newValue;
            return new Vector3(newValue, 0);
        };

        VerticalShift = (float inputAxis) =>
        {
            var isBlockMove = (v.y > 0 && boundedAbove)
                || (v.y < 0 && boundedBelow)
                || hurtPhase == HurtPhase.Bumping
                || toothIsUsed
                || Gameplay.Instance.PrincessUsesThread
                || Gameplay.Instance.PrincessUsesSeed;

            var newValue = isBlockMove ? 0 : Platforming.Move(inputAxis, v.y, Inputs.Speed, Inputs.Acceleration, Inputs.Deceleration);
            v.y = newValue;
            return new Vector3(0, newValue);
        };

        // HurtShift must exist before the first FixedUpdate calls it.
        InitMovements_Hurting();

        StartCoroutine(UpdateBounds());
    }

    private void InitMovements_Hurting()
    {
        // HP lives in this closure and is shown only through the Gameplay HP text.
        int hp = Inputs.InitialHP;
        float hurtPhaseTimer = 0;
        Vector3 hurtStart = Vector3.zero;
        Vector3 hurtTarget = Vector3.zero;

        Action<HurtPhase> setHurtPhase = s =>
        {
            // OnHurted is raised before hurtPhase changes, so handlers get the new phase as their
            // argument while the field still holds the old one.
            OnHurted(s);
            hurtPhase = s;
            hurtPhaseTimer = 0;
            if (s == HurtPhase.Bumping)
            {
                hurtStart = transform.position;
            }
        };

        DoHurted = from =>
        {
            if (hurtPhase == HurtPhase.None)
            {
                // The target lies HurtDistance away, in the direction from the source to her. For
                // example, at (0,0), hit from (1,0) with distance 2, the target is (-2,0). If the
                // source is at her position, the direction is zero and she stays put.
                hurtTarget = transform.position + (transform.position - from).normalized * Inputs.HurtDistance;
                hp--;
                Gameplay.Instance.HP.text = hp.ToString();
                // At 0 HP the active scene reloads; the phase is still set to Bumping afterwards.
                if (hp == 0)
                    SceneManager.LoadScene(SceneManager.GetActiveScene().name);

                setHurtPhase(HurtPhase.Bumping);
            }
        };

        HurtShift = () =>
        {
            // HurtShift is called from FixedUpdate, where Time.deltaTime returns the fixed step.
            if (hurtPhase == HurtPhase.Bumping)
            {
                hurtPhaseTimer += Time.deltaTime;
                // InverseLerp clamps t to 0–1 over HurtBumpTime. For example, with a bump time of
                // 0.2 and 0.1 elapsed, she is halfway to the target; at t == 1 immunity begins.
                var t = Mathf.InverseLerp(0, Inputs.HurtBumpTime, hurtPhaseTimer);
                transform.position = Vector3.Lerp(hurtStart, hurtTarget, t);
                if (t == 1)
                {
                    setHurtPhase(HurtPhase.Immune);
                }
            }
            else if (hurtPhase == HurtPhase.Immune)
            {
                hurtPhaseTimer += Time.deltaTime;
                // After HurtImmuneTime the phase returns to None, and damage is accepted again.
                if (hurtPhaseTimer >= Inputs.HurtImmuneTime)
                {
                    setHurtPhase(HurtPhase.None);
                }
            }
            return Vector3.zero;
        };
    }

    public enum HurtPhase
    {
        None,
        Bumping,
        Immune
    }

    [Serializable]
    public class PrincessInputs
    {
        public float HurtBumpTime;
        public float HurtImmuneTime;
        public float HurtDistance;
        public int InitialHP;

        public float ToothAttackTime;

        [Header("Movements")]
        public float Speed;
        public float Acceleration;
        public float Deceleration;
    }

    private void InitKeys()
    {
        // The previous axis values for edge detection are kept in the closure between frames.
        float axisSwitchItemsPrev = 0;
        float axisUseItemPrev = 0;

        ProcessPlayerInput = () =>
        {
            // A switch press takes priority. Because && short-circuits, axisUseItemPrev updates
            // only on frames where the earlier conditions let AxisPressed run.
            if (AxisPressed("Switch Items", ref axisSwitchItemsPrev))
            {
                OnInputSwithItems();
            }
            else if (ItemPrimary == Item.Tooth
                && AxisPressed("Use Item", ref axisUseItemPrev))
            {
                OnInputUseItem(1f);
            }
            else if (ItemPrimary == Item.Seed
                && AxisPressed("Use Item", ref axisUseItemPrev))
            {
                OnInputUseItem(1f);
            }
            else if (ItemPrimary == Item.Threads)
            {
                // Threads receive the raw axis every frame, so holding the key keeps them active
                // and releasing it ends them.
                OnInputUseItem(Input.GetAxisRaw("Use Item"));
            }
        };
    }

    private bool AxisPressed(string name, ref float valuePrev)
    {
        var value = Input.GetAxisRaw(name);
        // A press counts only when the value is exactly 1 now and was exactly 0 last time. So 0
        // then 1 is true, 1 then 1 is false, and partial or negative values never count.
        bool pressed = valuePrev == 0 && value == 1;
        valuePrev = value;

        return pressed;
    }

    private System.Collections.IEnumerator UpdateBounds()
    {
        while (true)
        {
            if (DoCheckBounds != null)
            {
                DoCheckBounds();
            }
            yield return new WaitForSeconds(0.5f);
        }
    }
}
