/*
 * Drives the scene that Game.Load builds through Engine.Frame in steps of 0.05 seconds, then
 * checks the story screen, the army's layout and sweep, firing, the defender, scoring, game over,
 * quitting and the camera scale. Each test starts from Game.Load, which clears the static engine
 * state. Most go through Play, which sets the saved hi-score and the screen height before loading,
 * because the tests check them against what the scene then shows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: the tests stay in this one class, so that none runs beside another.
public class GameTests
{
    class Boom : MonoBehaviour { }

    ArmyFactory army;
    EnemyPlayer defender;

    // The scene past the story, with a defender standing at x = 0, holding fire, and explosions a test can find.
    void Play(int hiScore = 0, int height = 480)
    {
        PlayerPrefs.SetInt("hiscore", hiScore);
        Screen.height = height;
        army = Game.Load().GameManager.GetComponent<ArmyFactory>();
        // One frame with a key leaves the story and brings the game manager on. The defender can
        // be found only after that, because FindObjectsOfType skips inactive objects.
        Run(0.05f, "x");
        defender = Object.FindObjectsOfType<EnemyPlayer>()[0];
        // With both at 0 the defender stays put and holds fire; tests that set them to 1 see it
        // roam and shoot.
        defender.MoveRandom = defender.ShootRandom = 0;
        // Instantiate copies the prefab's components, so every explosion carries a Boom that
        // FindObjectsOfType<Boom> can count.
        defender.myExplosionPrefab.AddComponent<Boom>();
        Run(0.05f);
    }

    static void Run(float seconds, params string[] keys)
    {
        // Only the first frame gets the keys, so a key counts once. Run(1) gives 20 frames of
        // 0.05, Run(0.5f, "5") gives one frame with "5" and nine without, and Run(0.05f) gives a
        // single frame.
        Engine.Frame(0.05f, keys);
        for (int i = 1; i < System.Math.Round(seconds / 0.05f); i++)
            Engine.Frame(0.05f);
    }

    /// <summary>
    /// Sorted by falling y, so First is the column's highest unit and Last its lowest.
    /// </summary>
    IEnumerable<GameObject> Column(int column) =>
        army.Liberators.Where(u => u.GetComponent<LiberatorUnit>().column == column).OrderByDescending(u => u.transform.position.y);

    static Bullet[] Bullets() => Object.FindObjectsOfType<Bullet>();

    // How far a bullet fired from the first column moves in one step.
    static float FiredBulletStep()
    {
        // Fires from column 0, then reads the bullet's y after the firing frame and again one
        // frame later.
        Run(0.05f, "1");
        var bullet = Bullets()[0].transform;
        var y = bullet.position.y;
        Run(0.05f);
        return bullet.position.y - y;
    }

    void EmptyArmy()
    {
        // Clearing the list as well as destroying the units leaves the army empty; the second of
        // frames that follows is when the tests expect the game-over panel.
        army.Liberators.ForEach(unit => Object.Destroy(unit));
        army.Liberators.Clear();
        Run(1);
    }

    [Fact]
    public void StoryShowsUntilAKeyThenTheGameComesOn()
    {
        Screen.height = 480;
        var starter = Game.Load();
        Run(1);
        Assert.True(starter.Story.activeSelf);
        Assert.False(starter.GameManager.activeSelf);
        Run(0.1f, "x");
        Assert.False(starter.Story.activeSelf);
        Assert.Equal(45, starter.GameManager.GetComponent<ArmyFactory>().Liberators.Count);
        Assert.Empty(Object.FindObjectsOfType<GameStarter>());
    }

    [Fact]
    public void ArmyIsFiveRowsOfNineUnderTheSavedHiScore()
    {
        Play(7);
        var rows = army.Liberators.GroupBy(u => u.transform.position.y).OrderByDescending(r => r.Key).ToList();
        Assert.Equal(Enumerable.Range(0, 5).Select(i => army.BasicSmall.transform.position.y - i * army.RowHeight), rows.Select(r => r.Key));
        Assert.Equal(new[] { "Small", "Mid", "Mid", "Big", "Big" }, rows.Select(r => r.First().name.Replace("(Clone)", "")));
        var left = Column(0).First().transform.position.x;
        for (int i = 0; i < 9; i++)
            Assert.All(Column(i), u => Assert.Equal(left + i * army.RowUnit, u.transform.position.x));
        Assert.False(army.BasicBig.activeSelf || army.BasicMid.activeSelf || army.BasicSmall.activeSelf);
        Assert.Equal("HI-SCORE 7", army.hiScoreText.text);
    }

    [Fact]
    public void ArmyStepsOneUnitASecondAndTurnsAtItsBounds()
    {
        Play();
        var unit = Column(0).Last();
        var steps = new List<float>();
        for (int second = 0; second < 24; second++, Run(1))
            steps.Add(unit.transform.position.x - army.BasicBig.transform.position.x);
        // Sampled once a second, the offset climbs from 1 to 10, falls from 9 to -2, then rises to
        // -1 and 0, so the turns come at offsets 10 and -2.
        Assert.Equal(Enumerable.Range(1, 10).Concat(Enumerable.Range(-2, 12).Reverse()).Concat(new[] { -1, 0 }).Select(x => (float)x), steps);
    }

    [Fact]
    public void KeyFiresFromTheHighestUnitOfItsColumn()
    {
        Play();
        Run(0.05f, "3");
        var top = Column(2).First().transform.position;
        var bullet = Assert.Single(Bullets()).transform.position;
        // The bullet is expected at the top unit's x and bulletYOffset + 1 above it.
        Assert.Equal(new Vector3(top.x, top.y + army.bulletYOffset + 1, 0), bullet);
    }

    [Fact]
    public void NoBulletPastMaxUpwardOnesNorFromAnEmptyColumnOrAnotherKey()
    {
        Play();
        // Column 0 leaves the list but stays in the scene, so key 1 must find no unit to fire
        // from, and "0" fires nothing.
        army.Liberators.RemoveAll(u => u.GetComponent<LiberatorUnit>().column == 0);
        Run(0.05f, "1", "0");
        Assert.Empty(Bullets());
        defender.ShootRandom = 1;
        Run(0.1f);
        // Five column keys in one frame still give only maxBullets upward bullets.
        Run(0.05f, "2", "3", "4", "5", "6");
        Assert.Equal(army.maxBullets, Bullets().Count(b => b.speed > 0));
        Assert.Contains(Bullets(), b => b.speed < 0);
    }

    [Fact]
    public void BulletStepsBySpeedAndGoesPastTheTopOrBottom()
    {
        Play();
        Assert.Equal(1, FiredBulletStep());
        EmptyArmy();
        defender.ShootRandom = 1;
        Run(0.1f);
        defender.ShootRandom = 0;
        // 120 frames, by which time the defender's downward shot has left the play field.
        Run(6);
        Assert.Empty(Bullets());
    }

    [Fact]
    public void DefenderRoamsAtItsHeightAndShootsDown()
    {
        Play();
        defender.MoveRandom = defender.ShootRandom = 1;
        var xs = new HashSet<float>();
        for (int i = 0; i < 20; i++, Run(0.1f)) {
            xs.Add(defender.transform.position.x);
            Assert.Equal(34, defender.transform.position.y);
        }
        Assert.True(xs.Count > 1);
        Assert.Contains(Bullets(), b => b.speed < 0 && b.transform.position.y < 28);
    }

    [Fact]
    public void DefenderTurnsAtBothEdgesAndNeverPassesThem()
    {
        Play();
        foreach (var edge in new[] { defender.maxX, defender.minX }) {
            defender.transform.position = new Vector3(edge, 34, 0);
            for (int i = 0; i < 10; i++, Run(0.05f))
                Assert.InRange(defender.transform.position.x, defender.minX, defender.maxX);
            // After ten frames the defender stands 1 to 5 units inside the edge, so it turned
            // back.
            Assert.InRange(System.Math.Abs(defender.transform.position.x - edge), 1, 5);
        }
    }

    [Fact]
    public void HitOnTheDefenderScoresAndItComesBackASecondLater()
    {
        Play();
        // Column 4 stands near x = -4, within 9 (half the defender's 16 plus half the bullet's 2)
        // of the defender at x = 0, so its shot hits.
        Run(0.5f, "5");
        Assert.Equal("SCORE 1", army.scoreText.text);
        Assert.Single(Object.FindObjectsOfType<Boom>());
        Assert.Equal(-1000, defender.transform.position.x);
        Run(1);
        Assert.Equal(34, defender.transform.position.y);
    }

    [Fact]
    public void DefenderBulletTakesTheUnitUnderItOut()
    {
        Play();
        var top = Column(4).First().GetComponent<LiberatorUnit>();
        defender.ShootRandom = 1;
        Run(0.1f);
        defender.ShootRandom = 0;
        // The downward shot from x = 0 reaches the highest unit of column 4, and that one unit and
        // the bullet are gone.
        Run(1);
        Assert.Equal(44, army.Liberators.Count);
        Assert.DoesNotContain(top, Object.FindObjectsOfType<LiberatorUnit>());
        Assert.Empty(Bullets());
        Assert.Single(Object.FindObjectsOfType<Boom>());
    }

    [Fact]
    public void GameOverKeepsOnlyAHigherScoreAndAKeyStartsANewGame()
    {
        Play();
        Run(0.5f, "5");
        EmptyArmy();
        Assert.True(army.GameOverPanel.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("hiscore"));
        Run(0.05f, "x");
        Assert.False(army.GameOverPanel.activeSelf);
        Assert.Equal(45, army.Liberators.Count);
        Assert.Equal("SCORE 0", army.scoreText.text);
        Assert.Equal("HI-SCORE 1", army.hiScoreText.text);
        // The second game scores 0, so the saved 1 stays.
        EmptyArmy();
        Assert.True(army.GameOverPanel.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("hiscore"));
    }

    [Fact]
    public void EscapeQuits()
    {
        Play();
        Run(0.05f, "1");
        Assert.False(Application.quitting);
        Run(0.05f, "escape");
        Assert.True(Application.quitting);
    }

    [Fact]
    public void CameraScaleIsScreenHeightOver160AndSetsTheOrthographicSize()
    {
        Play(height: 320);
        // 320 / 160 = 2.
        Assert.Equal(2, PixelPerfectCamera.scale);
        Assert.Equal(160 / PixelPerfectCamera.pixelsToUnits, Object.FindObjectsOfType<Camera>()[0].orthographicSize);
    }
}
