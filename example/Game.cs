// The start program: builds the scene as the editor held it, then does the engine's part in a terminal:
// the frame loop, the keys and a plain drawing of the 240 x 160 screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Game
{
    // The scene; its GameStarter holds the story panel and the game manager.
    public static GameStarter Load()
    {
        Engine.Clear();
        var camera = new GameObject("Camera");
        camera.AddComponent<Camera>().orthographic = true;
        camera.AddComponent<PixelPerfectCamera>();
        var starter = new GameObject("GameStarter").AddComponent<GameStarter>();
        starter.Story = new GameObject("Story");
        var manager = starter.GameManager = new GameObject("GameManager");
        var army = manager.AddComponent<ArmyFactory>();
        army.scoreText = Child(manager, "Score").AddComponent<Text>();
        army.scoreText.text = "SCORE 0";
        army.hiScoreText = Child(manager, "HiScore").AddComponent<Text>();
        army.GameOverPanel = Child(manager, "GameOverPanel");
        var explosion = Engine.Prefab(new GameObject("Explosion"));
        GameObject Unit(string name, float y)
        {
            var unit = Box(Child(manager, name, -84, y), 18, 10).AddComponent<LiberatorUnit>();
            unit.myArmyFactory = army;
            unit.myExplosionPrefab = explosion;
            return unit.gameObject;
        }
        // Rows from the top: small at 10, mid at -5 and -20, big at -35 and -50; columns at x = -84 + 20 * i,
        // so through the sweep the edge columns pass within the defender's reach.
        army.BasicSmall = Unit("Small", 10);
        army.BasicMid = Unit("Mid", 10 - army.RowHeight);
        army.BasicBig = Unit("Big", 10 - 3 * army.RowHeight);
        army.ArmyBullet = Shot(1);
        var defender = Box(Child(manager, "Defender", 0, 34), 16, 6).AddComponent<EnemyPlayer>();
        defender.myArmyFactory = army;
        defender.myExplosionPrefab = explosion;
        defender.myBullet = Shot(-1);
        return starter;
    }

    static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
    {
        var child = new GameObject(name);
        child.transform.position = new Vector3(x, y, 0);
        child.transform.SetParent(parent.transform);
        return child;
    }

    static GameObject Box(GameObject gameObject, float width, float height)
    {
        gameObject.AddComponent<Collider2D>().size = new Vector2(width, height);
        return gameObject;
    }

    static GameObject Shot(float speed)
    {
        var bullet = Box(Engine.Prefab(new GameObject("Bullet")), 2, 4);
        bullet.AddComponent<Bullet>().speed = speed;
        return bullet;
    }

    public static void Main()
    {
        Screen.height = 480;
        var starter = Load();
        var panels = new[] { starter.Story, starter.GameManager.GetComponent<ArmyFactory>().GameOverPanel };
        Console.Clear();
        Console.CursorVisible = false;
        var clock = Stopwatch.StartNew();
        while (!Application.quitting) {
            var keys = new List<string>();
            while (Console.KeyAvailable) {
                var key = Console.ReadKey(true);
                keys.Add(key.Key == ConsoleKey.Escape ? "escape" : key.KeyChar.ToString());
            }
            Engine.Frame((float)clock.Elapsed.TotalSeconds, keys.ToArray());
            clock.Restart();
            Draw(panels);
            Thread.Sleep(30);
        }
        Console.CursorVisible = true;
    }

    // 80 x 20 characters, 3 x 8 units each; bullets as '|', other objects by their name's first letter.
    static void Draw(GameObject[] panels)
    {
        var grid = Enumerable.Range(0, 20).Select(_ => new string(' ', 80).ToCharArray()).ToArray();
        foreach (var collider in GameObject.FindObjectsOfType<Collider2D>()) {
            int column = (int)Math.Floor((collider.transform.position.x + 120) / 3), row = (int)Math.Floor((80 - collider.transform.position.y) / 8);
            if (column >= 0 && column < 80 && row >= 0 && row < 20)
                grid[row][column] = collider.GetComponent<Bullet>() != null ? '|' : collider.gameObject.name[0];
        }
        var texts = GameObject.FindObjectsOfType<Text>().Select(t => t.text).Concat(panels.Where(p => p.activeInHierarchy).Select(p => p.name));
        Console.SetCursorPosition(0, 0);
        Console.Write(string.Join("\n", grid.Select(r => new string(r))) + "\n" + string.Join("   ", texts).PadRight(80));
    }
}
