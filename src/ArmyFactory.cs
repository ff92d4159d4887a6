/*
 * Builds, sways and fires the player's grid of army units, and keeps score. Start clones five rows
 * from three hidden templates. A coroutine then shifts the grid sideways once per second and ends
 * the game when the unit list is empty. Update turns number keys into shots from the matching
 * column, and any key after game over rebuilds the grid. Units remove themselves from Liberators
 * when hit, and the enemy calls EnemyDies to add points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ArmyFactory : MonoBehaviour
{
    public GameObject BasicBig;
    public GameObject BasicMid;
    public GameObject BasicSmall;
    public GameObject ArmyBullet;
    public Text scoreText;
    public Text hiScoreText;
    public GameObject GameOverPanel;

    public int RowLength = 9;
    public int RowUnit = 20; //width of 1 enemy
    public int RowHeight = 15; //height of 1 enemy
    public List<GameObject> Liberators = new List<GameObject> (); 
    public int minOffset = 16;
    public int maxOffset = 26;
    public int bulletYOffset = 10;
    public int maxBullets = 3;

    /// <summary>
    /// Counter that bounces between minOffset and maxOffset; it only decides when the sway
    /// reverses, while units move by direction.
    /// </summary>
    private int offset;
    private int direction = 1;

    private int score;
    private int hiScore;

    private bool gameActive;

    // Use this for initialization
    void Start ()
    {
        InitGame ();
        StartCoroutine (StepArmy ());
    }

    private void InitGame ()
    {
        offset = minOffset;
        score = 0;
        scoreText.text = "SCORE " + score.ToString ();
        GameOverPanel.SetActive (false);
        // Big and mid templates each give two rows, at the template's y and RowHeight lower; the
        // small template gives one.
        CreateRow (BasicBig, 0);
        CreateRow (BasicBig, RowHeight * -1);
        CreateRow (BasicMid, 0);
        CreateRow (BasicMid, RowHeight * -1);
        CreateRow (BasicSmall, 0);
        // Templates are hidden after cloning so they don't show or collide; CreateRow re-enables
        // each clone, so a restart still works.
        BasicBig.SetActive (false);
        BasicMid.SetActive (false);
        BasicSmall.SetActive (false);
        hiScore = PlayerPrefs.GetInt ("hiscore");
        hiScoreText.text = "HI-SCORE " + hiScore.ToString ();
        gameActive = true;
    }

    private IEnumerator StepArmy ()
    {
        while (true) 
        {
            if (gameActive) {
                // The list empties only as hit units remove themselves, so losing every unit ends
                // the game.
                if (Liberators.Count == 0) {
                    GameOver ();
                }
                offset += direction;
                // The flip takes effect in the same step: from offset 26 the step gives 27,
                // direction becomes -1, and the units move left by 1.
                if (offset > maxOffset || offset < minOffset) {
                    direction *= -1;
                }
                foreach (GameObject liberator in Liberators) {
                    liberator.transform.position = new Vector3 (liberator.transform.position.x + direction, liberator.transform.position.y, liberator.transform.position.z);
                }
            }
            yield return new WaitForSeconds (1);
        }
        
    }
	
    void CreateRow (GameObject basisObject, int yOffset)
    {
        for (int i = 0; i < RowLength; i++) {
            // Column i sits i * RowUnit right of the template, e.g. column 3 at +60; fire matches
            // keys against the stored column.
            GameObject liberator = (GameObject)Instantiate (basisObject, offsetVector (basisObject, i * RowUnit, yOffset), Quaternion.identity);
            liberator.SetActive (true);
            liberator.transform.SetParent (transform);
            liberator.GetComponent<LiberatorUnit> ().column = i;
            Liberators.Add (liberator);
        }
    }

    Vector3 offsetVector (GameObject basisObject, int xOffset, int yOffset)
    {
        return new Vector3 (basisObject.transform.position.x + xOffset, basisObject.transform.position.y + yOffset, basisObject.transform.position.z);
    }

    // Update is called once per frame
    void Update ()
    {
        if (Input.GetKeyDown (KeyCode.Escape)) {
            Application.Quit ();
        }
        if (gameActive) {
            // With RowLength 9, key "1" fires column 0 and key "9" fires column 8.
            for (int i = 1; i <= RowLength; i++) {
                if (Input.GetKeyDown (i.ToString ())) {
                    fire (i - 1);
                }
            }
        } else if (Input.anyKey) {
            InitGame ();
        }
    }

    void fire (int column)
    {
        GameObject found = null; //liberator at firing column
        // Keeps the unit with the highest y in the column; an empty column leaves found null, so
        // nothing fires.
        foreach (GameObject liberator in Liberators) {
            if (liberator.GetComponent<LiberatorUnit> ().column == column) {
                if (found == null) {
                    found = liberator;
                } else {
                    if (found.transform.position.y < liberator.transform.position.y) {
                        found = liberator;
                    }
                }
            }
        }
        int bulletLimitCount = 0;
        // Only upward bullets with positive speed count toward maxBullets, so downward shots don't
        // use up the limit.
        foreach (Bullet bullet in GameObject.FindObjectsOfType<Bullet> ()) {
            if (bullet.speed > 0) {
                bulletLimitCount++;
            }
        }
        if (found != null && bulletLimitCount < maxBullets) {
            Vector3 bulletPos = new Vector3 (found.transform.position.x, found.transform.position.y + bulletYOffset, found.transform.position.z);
            GameObject bullet = (GameObject)Instantiate (ArmyBullet, bulletPos, Quaternion.identity);
            bullet.name = "ArmyBullet";
            bullet.GetComponent<Bullet> ().Activate ();
        }
    }

    public void EnemyDies ()
    {
        score++;
        scoreText.text = "SCORE " + score.ToString ();
    }

    void GameOver ()
    {
        gameActive = false;
        GameOverPanel.SetActive (true);
        if (score > hiScore) {
            hiScore = score;
            PlayerPrefs.SetInt ("hiscore", hiScore);
        }
    }
}
