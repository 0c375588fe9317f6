/*
 * Builds the game's only scene in code and advances it one frame at a time. Load hands Build to
 * Host.Load, which clears the old scene's components, coroutines and contacts, runs Build, then
 * sends Awake to every new component before any Start. Step runs one host frame and then acts on a
 * load that was asked for during it: a request for this scene's name rebuilds it, and any other
 * name makes Step return false. Build also stores the princess's sprite renderer and the Prince in
 * static properties for Program.Status to read.
 */
using System;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// The game's one scene, built in code as Unity would load it from the scene file: objects,
    /// components and field values. Art and sounds are blank placeholders named after their fields.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Step compares Host.SceneToLoad with this exact string. A load request with any other
        /// string ends the game instead of reloading.
        /// </summary>
        public const string Name = "Level";

        /// <summary>
        /// Build assigns this property and the next one. Each reload replaces them with the new
        /// scene's objects.
        /// </summary>
        public static SpriteRenderer PrincessSprite { get; private set; }
        public static Prince Prince { get; private set; }

        public static void Load()
        {
            Host.Load(Name, Build);
        }

        /// <summary>
        /// Runs one frame, then the scene load it asked for: this scene is built again, and any
        /// other, which this build does not have, ends the game (false).
        /// </summary>
        public static bool Step()
        {
            Host.Frame();
            // SceneToLoad stays null unless SceneManager.LoadScene ran during the frame. Host.Load
            // sets it back to null, so a reload clears the request.
            if (Host.SceneToLoad == null)
                return true;
            if (Host.SceneToLoad != Name)
            {
                Console.WriteLine($"scene \"{Host.SceneToLoad}\" loaded: this build has no such scene, the game ends");
                return false;
            }
            Console.WriteLine("scene reloaded");
            // Host.Load does not touch Time.time, so the clock keeps running across reloads.
            Load();
            return true;
        }

        private static void Build()
        {
            // Camera.main finds the camera by its "MainCamera" tag. Build sets that tag before any
            // Awake or Start runs.
            var camera = Make("Main Camera", 8, 0);
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(8, 0, -10);
            camera.AddComponent<Camera>();
            camera.AddComponent<GameplayCamera>();

            // The level is x -20..20, y -8..8. Walls are thicker than she walks between two
            // bound checks (0.5 s).
            Wall(-22, 0, 4, 24);
            // For example, Wall(22, 0, 4, 24) spans x 20..24 and y -12..12, and the next wall
            // spans x -24..24 and y 8..12.
            Wall(22, 0, 4, 24);
            Wall(0, 10, 48, 4);
            Wall(0, -10, 48, 4);

            var princess = Make("Princess", 8, 0);
            Box(princess, 1, 1.6f);
            princess.AddComponent<Rigidbody2D>();
            var p = princess.AddComponent<Princess>();
            // Build runs before Awake, so these values are in place when the princess's Awake and
            // Start read them.
            p.Inputs = new Princess.PrincessInputs
            {
                HurtBumpTime = 0.3f, HurtImmuneTime = 1.5f, HurtDistance = 2, InitialHP = 3, ToothAttackTime = 0.5f,
                Speed = 5, Acceleration = 0.5f, Deceleration = 1
            };
            var sprite = Make("Sprite", 0, 0, princess);
            PrincessSprite = sprite.AddComponent<SpriteRenderer>();
            var princessSprite = sprite.AddComponent<Princess_Sprite>();
            Blanks<Sprite>(princessSprite);
            // This must follow Blanks; before that call, Normal is still unset.
            PrincessSprite.sprite = princessSprite.Normal;
            // The feet box reaches 0.6 + 0.2 = 0.8 below her centre. That is the same lower edge
            // as her own 1.6-high box.
            var feet = Make("Feet", 0, -0.6f, princess);
            Box(feet, 0.8f, 0.4f);
            feet.AddComponent<Princess_Foots>();
            // Rat.OnTriggerEnter2D checks for this exact tag, so renaming it stops the tooth from
            // hurting the rat.
            var toothZone = Make("ToothZone", 0.9f, 0, princess);
            toothZone.tag = "PrincessAttackZone";
            Box(toothZone, 0.8f, 1);
            toothZone.AddComponent<ToothZone>();
            var dropZone = Make("ItemDropZone", 1.6f, -0.6f, princess);
            Box(dropZone, 0.5f, 0.5f);
            dropZone.AddComponent<Princess_SeedDropZone>();
            // Seed moves itself to this transform's position when the princess uses a seed.
            p.ItemDropZone = dropZone.transform;

            // All three pickups get the "Item" tag, but only the seed gets a script.
            Pickup("Seed", 1, 0).AddComponent<Seed>();
            Pickup("Tooth", 8, 3);
            Pickup("Silk", 5, 0);

            // The bird starts at the same spot as the BirdStart zone, above the level's top edge
            // at y 8.
            var bird = Make("Bird", 1, 12);
            bird.tag = "CanHurt";
            Box(bird, 1, 1);
            bird.AddComponent<Bird>().Inputs = new Bird.BirdInputs
            {
                WaitPlayerOutsideTime = 0.5f,
                AttackSpotTime = 1, AttackTime = 0.8f, AttackBeforeRetreatTime = 0.3f, AttackRetreatTime = 1, HurtedByToothTime = 1,
                EatSpotTime = 1.5f, EatScreamTime = 0.5f, EatPeckTime = 0.3f, EatBeforePeckWaitTime = 1, EatRetreatTime = 1, EatScreamRandomness = 30,
                CryingRetreatTime = 1, CryingWaitTime = 2, SearchStepTime = 1
            };
            var birdRenderer = bird.AddComponent<SpriteRenderer>();
            var birdSprite = bird.AddComponent<Bird_Sprite>();
            Blanks<Sprite>(birdSprite);
            birdRenderer.sprite = birdSprite.Normal;
            var damageZone = Make("DamageZone", 0, 0, bird);
            Box(damageZone, 1.5f, 1.5f);
            damageZone.AddComponent<BirdDamageZone>();

            // The rat takes no inputs; its notice distance and dash times are fixed inside Rat.
            var rat = Make("Rat", -8, -4);
            rat.tag = "CanHurt";
            Box(rat, 1, 1);
            rat.AddComponent<Rat>();

            var prince = Make("Prince", 12, 0);
            Box(prince, 1, 2);
            prince.AddComponent<SpriteRenderer>();
            Prince = prince.AddComponent<Prince>();
            // All three parts start disabled, so Status prints prince=none until a script enables
            // one.
            Prince.Crown = Part("Crown", 0, 1, prince);
            Prince.Hands = Part("Hands", 0, 0, prince);
            Prince.Eyes = Part("Eyes", 0, 0.6f, prince);

            // Both zones sit on their objects' start spots. Awake runs on every component before
            // any Start, so a handler added in Awake is in place when StartZone.Start raises its
            // event, whatever the order of creation here.
            Make("PrinceStart", 12, 0).AddComponent<StartZone>().IsPrinceStart = true;
            Make("BirdStart", 1, 12).AddComponent<StartZone>();

            var game = Make("Game", 0, 0);
            var gameplay = game.AddComponent<Gameplay>();
            gameplay.HP = Make("HP", 0, 0).AddComponent<Text>();
            gameplay.Item1 = Make("Item1", 0, 0).AddComponent<Text>();
            gameplay.Item2 = Make("Item2", 0, 0).AddComponent<Text>();
            // Both slots show "Empty" until gameplay code writes them.
            gameplay.Item1.text = gameplay.Item2.text = Item.Empty.ToString();
            gameplay.Intro = new Intro { P1Duration = 1, P2Duration = 1, P3Duration = 1 };
            var sounds = game.AddComponent<Sounds>();
            Blanks<AudioClip>(sounds);
            sounds.referenceSource = game.AddComponent<AudioSource>();
            // Awake and Start follow creation order, so these components get each message after
            // all of the objects above.
            game.AddComponent<Prefabs>();
            game.AddComponent<Level>();
            game.AddComponent<Items>();
        }

        private static GameObject Make(string name, float x, float y, GameObject parent = null)
        {
            var o = new GameObject(name);
            // Passing no parent leaves the object at the root. The parent is set first, so the
            // local position that follows is relative to it.
            o.transform.parent = parent?.transform;
            o.transform.localPosition = new Vector3(x, y);
            return o;
        }

        private static void Box(GameObject o, float width, float height)
        {
            o.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        }

        private static void Wall(float x, float y, float width, float height)
        {
            var wall = Make("Wall", x, y);
            // Only walls get the "Bounds" layer. Pickups, characters and zones stay on layer 0.
            wall.layer = LayerMask.NameToLayer("Bounds");
            Box(wall, width, height);
        }

        private static GameObject Pickup(string name, float x, float y)
        {
            var item = Make(name, x, y);
            item.tag = "Item";
            Box(item, 1, 1);
            return item;
        }

        private static SpriteRenderer Part(string name, float x, float y, GameObject prince)
        {
            var part = Make(name, x, y, prince).AddComponent<SpriteRenderer>();
            part.enabled = false;
            return part;
        }

        /// <summary>
        /// Fills each public field of type T with a blank placeholder named after the field.
        /// </summary>
        private static void Blanks<T>(object script) where T : UnityEngine.Object, new()
        {
            // GetFields with no flags returns only public fields, and the type must match T
            // exactly. Each match gets a new T named after its field; for example, a Sprite field
            // called Normal gets a Sprite named "Normal".
            foreach (var field in script.GetType().GetFields().Where(f => f.FieldType == typeof(T)))
                field.SetValue(script, new T { name = field.Name });
        }
    }
}
