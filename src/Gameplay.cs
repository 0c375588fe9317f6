/*
 * Tracks shared game state. It plays the intro by passing the start time and the current time to
 * Intro.Play each frame until Intro.Play reports that the intro is finished. It copies the
 * princess's item pickups and item-use events into public flags, which Princess reads to block
 * movement. It keeps registered sprites layered by world Y. Awake sets the static Instance, clears
 * the draw list and reads Princess.Instance, so Princess's Awake must already have run. Start
 * subscribes to the princess's events and launches a coroutine that re-sorts the sprites every 0.1
 * seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Gameplay : MonoBehaviour
{
    public Intro Intro;
    /// <summary>
    /// -1 means the intro has not started; Update stores the first frame's Time.time here.
    /// </summary>
    private float IntroStartTime = -1;
    private bool IntroIsFinished;
    public Text HP;
    public Text Item1;
    public Text Item2;
    /// <summary>
    /// Prince invokes this when the princess reaches him holding at least one item.
    /// </summary>
    public Action OnPrinceFix;

    /// <summary>
    /// Static, so entries are shared by every instance. Awake empties it, so a loaded scene keeps
    /// none of the destroyed objects of the one before.
    /// </summary>
    private static List<ObjectToDraw> ObjectsToDraw = new List<ObjectToDraw>();
    /// <summary>
    /// OrderBy is lazy, so each getWorldY callback is evaluated only when the foreach below
    /// enumerates this sequence.
    /// </summary>
    private static IEnumerable<ObjectToDraw> order;

    /// <summary>
    /// The Took flags are set by OnTakeItem and cleared by OnLostItem. The Uses flags are true
    /// between an item's start event and its end event.
    /// </summary>
    public bool PrincessTookSeed { get; private set; }
    public bool PrincessTookThreads { get; private set; }
    public bool PrincessTookTooth { get; private set; }
    public bool PrincessUsesThread { get; private set; }
    public bool PrincessUsesTooth { get; private set; }
    public bool PrincessUsesSeed { get; private set; }

    /// <summary>
    /// Prince and Princess_Sprite call this from Start, which runs after the Awake that clears the
    /// list.
    /// </summary>
    public static void RegisterForDrawingOrder(SpriteRenderer r, Func<float> getWorldY)
    {
        ObjectToDraw o = new ObjectToDraw();
        o.r = r;
        o.getWorldY = getWorldY;
        ObjectsToDraw.Add(o);
    }

    private IEnumerator UpdateDrawingOrder()
    {
        while (true)
        {
            // The lowest Y gets the highest sortingOrder, so it draws on top. For example, Y
            // values 2, 0 and 5 sort to 0, 2, 5 and receive orders 3, 2 and 1.
            order = ObjectsToDraw.OrderBy(o => o.getWorldY());
            int counter = ObjectsToDraw.Count;
            foreach (ObjectToDraw o in order)
            {
                o.r.sortingOrder = counter;
                counter--;
            }
            // The order refreshes ten times a second rather than every frame, so layering can
            // briefly lag movement.
            yield return new WaitForSeconds(0.1f);
        }
    }

    private void Awake()
    {
        // Princess's item setters and movement lambdas read Gameplay.Instance, so it must be set
        // before they run.
        Instance = this;
        ObjectsToDraw.Clear();
        HP.text = Princess.Instance.Inputs.InitialHP.ToString();
    }

    private void Start()
    {
        Princess.Instance.OnUsedThreads += () =>
        {
            Instance.PrincessUsesThread = true;
        };

        Princess.Instance.OnUsedThreadsEnd += () =>
        {
            Instance.PrincessUsesThread = false;
        };

        Princess.Instance.OnUsedTooth += () =>
        {
            Instance.PrincessUsesTooth = true;
        };

        Princess.Instance.OnUsedToothEnd += () =>
        {
            Instance.PrincessUsesTooth = false;
        };

        Princess.Instance.OnUsedSeed += () =>
        {
            PrincessUsesSeed = true;
        };

        Princess.Instance.OnUsedSeedEnd += () =>
        {
            PrincessUsesSeed = false;
        };

        // Any other item value, such as Empty, leaves all three flags unchanged.
        Princess.Instance.OnTakeItem += (Item item) =>
        {
            if (item == Item.Seed)
                PrincessTookSeed = true;
            else if (item == Item.Threads)
                PrincessTookThreads = true;
            else if (item == Item.Tooth)
                PrincessTookTooth = true;
        };

        Princess.Instance.OnLostItem += (Item item) =>
        {
            if (item == Item.Seed)
                PrincessTookSeed = false;
            else if (item == Item.Threads)
                PrincessTookThreads = false;
            else if (item == Item.Tooth)
                PrincessTookTooth = false;
        };

        StartCoroutine(UpdateDrawingOrder());
    }

    public static Gameplay Instance;

    private void Update()
    {
        // Once Intro reports finished through the out parameter, Update does nothing more.
        if (!IntroIsFinished)
        {
            if (IntroStartTime == -1)
                IntroStartTime = Time.time;
            Intro.Play(IntroStartTime, Time.time, out IntroIsFinished);
        }
    }

    private void PlayIntro()
    {
    }

    private Action GetCurrentAction(bool introWasPlayed)
    {
        if (!introWasPlayed)
            return () => { PlayIntro(); };
        return null;
    }

    /// <summary>
    /// Pairs a renderer with a callback that returns its current world Y.
    /// </summary>
    private class ObjectToDraw
    {
        public SpriteRenderer r;
        public Func<float> getWorldY;
    }
}
