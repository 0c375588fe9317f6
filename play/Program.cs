using System;
using System.Linq;
using UnityEngine;

namespace Play
{
    /// <summary>
    /// The start: does the host's part. It loads the scene, then reads commands, one a line, runs
    /// their frames with the keys they hold, and prints a status line after each.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Scene.Load();
            Console.WriteLine(Status());
            string line;
            while ((line = Console.ReadLine()) != null && Command(line))
            {
            }
        }

        /// <summary>
        /// left, right, up, down and use N hold that key N frames; switch presses Switch Items for
        /// one frame and releases it for one, so that two switches are two presses; wait N runs N
        /// frames with no key. False once the game has ended.
        /// </summary>
        public static bool Command(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            int frames = words.Length > 1 && int.TryParse(words[1], out var n) && n > 0 ? n : 1;
            string axis = null;
            float value = 1;
            switch (words[0])
            {
                case "left": axis = "Horizontal"; value = -1; break;
                case "right": axis = "Horizontal"; break;
                case "up": axis = "Vertical"; break;
                case "down": axis = "Vertical"; value = -1; break;
                case "use": axis = "Use Item"; break;
                case "switch": axis = "Switch Items"; frames = 1; break;
                case "wait": break;
                default:
                    Console.WriteLine($"unknown command: {line}");
                    return true;
            }

            for (int i = 0; i < frames; i++)
            {
                if (axis != null)
                    Input.SetAxisRaw(axis, value);
                if (!Scene.Step())
                    return false;
            }
            if (axis != null)
                Input.SetAxisRaw(axis, 0);
            if (words[0] == "switch" && !Scene.Step())
                return false;
            Console.WriteLine(Status());
            return true;
        }

        public static string Status()
        {
            var prince = Scene.Prince;
            var lit = new[] { ("eyes", prince.Eyes), ("hands", prince.Hands), ("crown", prince.Crown) }
                .Where(part => part.Item2.enabled).Select(part => part.Item1).ToArray();
            return $"t={Time.time:F2} princess={(Vector2)Princess.Instance.transform.position}"
                + $" hp={Gameplay.Instance.HP.text} items={Gameplay.Instance.Item1.text}/{Gameplay.Instance.Item2.text}"
                + $" sprite={Scene.PrincessSprite.sprite?.name} bird={Bird.Instance.state} {(Vector2)Bird.Instance.transform.position}"
                + $" prince={(lit.Length == 0 ? "none" : string.Join(",", lit))}";
        }
    }
}
