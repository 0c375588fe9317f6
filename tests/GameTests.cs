/*
 * Drives the running game through xUnit by typing the same commands a player would and stepping
 * frames until a condition holds. The constructor runs before each test: it zeroes the input axes
 * and reloads the scene. The tests then read state from shared singletons such as
 * Princess.Instance, Bird.Instance, Gameplay.Instance and Rat.Instance, so each test relies on
 * that reload to start fresh. Heard swaps Console.Out for a writer so that tests can check which
 * clips were reported as played.
 */
using System;
using System.IO;
using Play;
using UnityEngine;
using Xunit;

/// <summary>
/// Each game job through the scene the start program builds, played by its typed commands.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Input axes are static, so the zeroing must come first. ThreadsBlockWalking holds "Use Item"
    /// at 1, and without this a failed run would carry that held key into the next scene.
    /// </summary>
    public GameTests()
    {
        foreach (var axis in new[] { "Horizontal", "Vertical", "Use Item", "Switch Items" })
            Input.SetAxisRaw(axis, 0);
        Scene.Load();
    }

    /// <summary>
    /// Her reads Instance anew on each use. This matters after the reload at zero HP, when Instance
    /// becomes a different object, as the hurt test asserts with NotSame.
    /// </summary>
    private static Princess Her => Princess.Instance;
    private static Vector3 BirdAt => Bird.Instance.transform.position;

    /// <summary>
    /// Each command must be accepted. The command that ends the game returns false, so the prince
    /// test checks it with Program.Command directly instead of through here.
    /// </summary>
    private static void Type(params string[] commands)
    {
        foreach (var command in commands)
            Assert.True(Program.Command(command));
    }

    /// <summary>
    /// The condition is tested before every step, so a condition already true steps no frames. The
    /// final check fails the test if the condition never held within the limit. Conditions may
    /// contain assertions of their own, which then run once per frame.
    /// </summary>
    private static void Until(Func<bool> condition, int frames)
    {
        for (int i = 0; i < frames && !condition(); i++)
            Scene.Step();
        Assert.True(condition());
    }

    /// <summary>
    /// What the audio stand-in printed while play ran.
    /// </summary>
    private static string Heard(Action<StringWriter> play)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try
        {
            // The writer is handed to play so it can poll the captured text while frames run, as
            // the clip test does.
            play(output);
        }
        finally
        {
            // Restoring in finally keeps a failing assertion inside play from leaving later tests
            // writing into this writer.
            Console.SetOut(console);
        }
        return output.ToString();
    }

    [Fact]
    public void WalkingAcceleratesFacesTheWayTheCameraFollowsAndAWallStops()
    {
        Type("left 5");
        // Facing is shown only by the sign of localScale.x, -1 for left.
        Assert.Equal(-1f, Her.transform.localScale.x);
        Type("right 10");
        // Two equal "right 10" commands give 2.5 and then 5, so speed builds with how long the key
        // is held.
        Assert.Equal(2.5f, Her.V.x);
        Type("right 10");
        Assert.Equal(5f, Her.V.x);
        Assert.Equal(1f, Her.transform.localScale.x);
        Assert.Equal(Her.transform.position.x, Camera.main.transform.position.x);
        Type("right 300");
        // A long walk right must end between 19 and 22.5, which shows a wall stopped her.
        Assert.InRange(Her.transform.position.x, 19f, 22.5f);
    }

    [Fact]
    public void ItemsFillTheFirstEmptySlotSwitchAndAreIgnoredWhenFull()
    {
        Type("left 30");
        Assert.Equal((Item.Threads, Item.Empty), (Her.ItemPrimary, Her.ItemSecondary));
        Assert.Equal("Threads", Gameplay.Instance.Item1.text);
        // The second pickup fills the other slot and its label, Item2.
        Type("left 40");
        Assert.Equal("Seed", Gameplay.Instance.Item2.text);
        Type("switch");
        Assert.Equal((Item.Seed, Item.Threads), (Her.ItemPrimary, Her.ItemSecondary));
        // With both slots full, walking back over the pickups changes neither slot nor the label.
        Type("right 40");
        Assert.Equal((Item.Seed, Item.Threads), (Her.ItemPrimary, Her.ItemSecondary));
        Assert.Equal("Seed", Gameplay.Instance.Item1.text);
    }

    [Fact]
    public void ToothBitesBlocksWalkingAndMakesTheBirdCry()
    {
        Type("up 40");
        Assert.Equal(Item.Tooth, Her.ItemPrimary);
        // She is placed directly, without walking, so that the bite position -0.4 can be compared
        // exactly later.
        Her.transform.position = new Vector3(-0.4f, 0);
        Until(() => BirdAt.y < 3, 300);
        Type("use 1");
        Assert.Equal("AttackByTooth", Scene.PrincessSprite.sprite.name);
        Type("left 10");
        // During the bite, "left 10" leaves her x exactly where it was.
        Assert.Equal(-0.4f, Her.transform.position.x);
        Assert.Equal(Bird.BirdState.HurtedByTooth, Bird.Instance.state);
        float y = BirdAt.y;
        // After 20 frames the bird has risen and walking works again, with the sprite back to
        // "Normal".
        Type("wait 20", "left 5");
        Assert.True(BirdAt.y > y);
        Assert.True(Her.transform.position.x < -0.4f);
        Assert.Equal("Normal", Scene.PrincessSprite.sprite.name);
        Until(() => Bird.Instance.state == Bird.BirdState.EatingTheSeed, 200);
        Assert.InRange(BirdAt.y - Seed.Instance.transform.position.y, 9.5f, 10f);
    }

    [Fact]
    public void ThreadsBlockWalkingAndMakeTheBirdSearch()
    {
        Type("left 30", "left 40", "right 30");
        Assert.Equal((Item.Threads, Item.Seed), (Her.ItemPrimary, Her.ItemSecondary));
        // The axis is held rather than typed as "use", so the threading lasts across many frames
        // until it is released at the end.
        Input.SetAxisRaw("Use Item", 1);
        Type("wait 1");
        float x = Her.transform.position.x;
        Type("left 10");
        Assert.Equal(x, Her.transform.position.x);
        Assert.Equal("Threading", Scene.PrincessSprite.sprite.name);
        Until(() =>
        {
            // On every stepped frame, the bird must never enter Attack while it is looking for
            // her.
            Assert.NotEqual(Bird.BirdState.Attack, Bird.Instance.state);
            return Bird.Instance.state == Bird.BirdState.SearchingForThreadedPrincess;
        }, 400);
        Input.SetAxisRaw("Use Item", 0);
    }

    [Fact]
    public void SeedDropsAtTheDropSpotBlocksWalkingUntilItLandsAndTheBirdEatsItThere()
    {
        Type("left 30", "left 40", "switch", "use 1");
        var seed = Seed.Instance.transform.position;
        // The seed appears exactly at the drop zone, and the Threads shift into the primary slot.
        Assert.Equal(Her.ItemDropZone.position, seed);
        Assert.Equal((Item.Threads, Item.Empty), (Her.ItemPrimary, Her.ItemSecondary));
        Assert.Equal("DropsItem", Scene.PrincessSprite.sprite.name);
        float x = Her.transform.position.x;
        Type("right 10");
        Assert.Equal(x, Her.transform.position.x);
        // Walking stays blocked only while PrincessUsesSeed holds, which clears within 20 frames.
        Until(() => !Gameplay.Instance.PrincessUsesSeed, 20);
        Type("right 5");
        Assert.True(Her.transform.position.x > x);
        Until(() => Bird.Instance.state == Bird.BirdState.EatingTheSeed && BirdAt.x == seed.x && Math.Abs(BirdAt.y - seed.y) < 1e-3, 500);
    }

    [Fact]
    public void BirdEatsTheSeedInPhasesAndFadesWithDistance()
    {
        var seed = Seed.Instance.transform.position;
        var bird = Bird.Instance.GetComponent<SpriteRenderer>();
        Type("wait 1");
        Assert.Equal(seed.x, BirdAt.x);
        Assert.InRange(BirdAt.y - seed.y, 9.5f, 10f);
        // Alpha strictly between 0 and 1 shows a partial fade at her starting distance.
        Assert.InRange(bird.color.a, 0.01f, 0.99f);
        Until(() => BirdAt.y == seed.y + 4, 100);
        Type("wait 25");
        // The bird holds at 4 above the seed for 25 frames before descending.
        Assert.Equal(seed.y + 4, BirdAt.y);
        Until(() =>
        {
            // During the descent the bird never climbs back above that hold height.
            Assert.True(BirdAt.y <= seed.y + 4);
            return BirdAt.y == seed.y;
        }, 100);
        Assert.True(Bird.Instance.GetComponent<Collider2D>().enabled);
        Until(() => Bird.Instance.state == Bird.BirdState.None, 60);
        Assert.Equal(seed.y + 10, BirdAt.y);

        Her.transform.position = new Vector3(-18, -7);
        Type("wait 1");
        // Far away at (-18, -7) the bird is fully transparent, and close at (1, 6) it is fully
        // opaque.
        Assert.Equal(0f, bird.color.a);
        Her.transform.position = new Vector3(1, 6);
        Type("wait 1");
        Assert.Equal(1f, bird.color.a);
    }

    [Fact]
    public void BirdWithTheSeedTakenWaitsSomewhereOrAttacks()
    {
        // A wait time of 2 keeps the bird waiting through 50 frames, while 0.5 makes it run out
        // and attack.
        Bird.Instance.Inputs.WaitPlayerOutsideTime = 2;
        Type("left 30", "left 40");
        Until(() => Bird.Instance.state == Bird.BirdState.WaitingSomewhere, 300);
        var waiting = BirdAt;
        Type("wait 50");
        Assert.Equal((Bird.BirdState.WaitingSomewhere, waiting), (Bird.Instance.state, BirdAt));

        Bird.Instance.Inputs.WaitPlayerOutsideTime = 0.5f;
        Until(() => Bird.Instance.state == Bird.BirdState.Attack, 100);
        var her = Her.transform.position;
        // The attack ends with the bird exactly on the position she held when the attack began.
        Until(() => BirdAt.x == her.x && BirdAt.y == her.y, 100);
    }

    [Fact]
    public void HurtTakesAnHpKnocksTintsThenBlinksImmuneAndAtZeroReloads()
    {
        var first = Her;
        var hp = Gameplay.Instance.HP;
        int dashes = 0;
        Rat.Instance.OnDash += () => dashes++;
        // She stands 2 to the right of the rat, and its dash reaches her without any walking.
        Her.transform.position = Rat.Instance.transform.position + new Vector3(2, 0);
        var start = Her.transform.position;
        Until(() => Her.hurtPhase == Princess.HurtPhase.Bumping, 100);
        Assert.Equal("2", hp.text);
        // A zero green channel is the hurt tint.
        Assert.Equal(0f, Scene.PrincessSprite.color.g);
        Until(() => Her.hurtPhase == Princess.HurtPhase.Immune, 20);
        // The knock-back carries her 2 further right, checked to 3 decimal places.
        Assert.Equal(start.x + 2, Her.transform.position.x, 3);
        Until(() => Scene.PrincessSprite.color.a == 0.2f, 20);
        Until(() => Her.hurtPhase == Princess.HurtPhase.None, 80);
        Assert.True(dashes >= 2);
        // The rat dashed at least twice, yet HP is still 2, so the immune and blinking phase
        // blocked any second hit.
        Assert.Equal("2", hp.text);

        // Each walk left into the rat costs one HP once she is no longer immune.
        Type("left 20");
        Until(() => hp.text == "1", 100);
        Until(() => Her.hurtPhase == Princess.HurtPhase.None, 100);
        Type("left 20");
        Until(() => hp.text == "0", 100);
        // At zero HP the scene reloads, with a new Princess, HP back to 3 and a sorting order
        // between 1 and 3.
        Assert.NotSame(first, Her);
        Assert.Equal("3", Gameplay.Instance.HP.text);
        Assert.InRange(Scene.PrincessSprite.sortingOrder, 1, 3);
    }

    [Fact]
    public void RatDashesNearHerAndTheToothHurtsIt()
    {
        int dashes = 0, ends = 0, hurts = 0;
        Rat.Instance.OnDash += () => dashes++;
        Rat.Instance.OnDashEnd += () => ends++;
        Rat.Instance.OnHurted += () => hurts++;
        Type("up 40");
        // At 1.2 to the left of the rat, she is close enough to trigger its dash within 30 frames.
        Her.transform.position = Rat.Instance.transform.position - new Vector3(1.2f, 0);
        Until(() => dashes == 1, 30);
        Type("use 1", "wait 1");
        // Biting during the first dash hurts the rat once and ends that dash.
        Assert.Equal((1, 1), (hurts, ends));

        Until(() => dashes == 2, 60);
        // The second dash begins while ends is still 1, and then it ends on its own.
        Assert.Equal(1, ends);
        Until(() => ends == 2, 30);
    }

    [Fact]
    public void PrinceGetsPartsForItemsAndAllThreeEndTheGame()
    {
        // This route picks up the Tooth and delivers it to the prince, which enables the crown,
        // empties both slots and plays PrinceFix.
        var heard = Heard(_ => Type("up 40", "wait 10", "down 40", "right 40"));
        Assert.True(Scene.Prince.Crown.enabled);
        Assert.False(Scene.Prince.Eyes.enabled || Scene.Prince.Hands.enabled);
        Assert.Equal((Item.Empty, Item.Empty), (Her.ItemPrimary, Her.ItemSecondary));
        Assert.Contains("plays PrinceFix", heard);

        Type("left 120");
        Assert.Equal((Item.Threads, Item.Seed), (Her.ItemPrimary, Her.ItemSecondary));
        // Delivering Threads and Seed together enables the last two parts and ends the game, so
        // Command reports false and GameOver is queued.
        Assert.False(Program.Command("right 120"));
        Assert.True(Scene.Prince.Eyes.enabled && Scene.Prince.Hands.enabled);
        Assert.Equal("GameOver", Host.SceneToLoad);
    }

    [Fact]
    public void PeckHurtPickupAndRatDashPlayTheirClips()
    {
        var heard = Heard(output =>
        {
            Type("left 30");
            // The output is polled every frame so the test can move on as soon as the bird has
            // pecked her.
            Until(() => output.ToString().Contains("plays BirdHit"), 300);
            Her.transform.position = Rat.Instance.transform.position + new Vector3(2, 0);
            Until(() => output.ToString().Contains("plays CharacterHurt"), 100);
        });
        Assert.Contains("plays ItemPickup", heard);
        Assert.Contains("plays RatDash", heard);
    }

    [Fact]
    public void TheLowerSpriteOnScreenDrawsInFront()
    {
        var prince = Scene.Prince.GetComponent<SpriteRenderer>();
        Type("down 10", "wait 5");
        // Moving down puts her in front of the prince, and moving up puts her behind, so the order
        // follows screen height.
        Assert.True(Scene.PrincessSprite.sortingOrder > prince.sortingOrder);
        Type("up 30", "wait 5");
        Assert.True(Scene.PrincessSprite.sortingOrder < prince.sortingOrder);
    }
}
