/*
 * Drives a computer enemy that wanders along the row at y 34 and shoots down at the army. A
 * coroutine steps it every waitSec, sometimes choosing a new direction and sometimes firing. A
 * trigger hit scores a point and parks the enemy off screen, which pauses stepping. It respawns a
 * second later at a random whole x.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyPlayer : MonoBehaviour {

    public GameObject myExplosionPrefab;
    public GameObject myBullet;
    public ArmyFactory myArmyFactory = new ArmyFactory();
    public float minX = -70;
    public float maxX = 70;
    public float waitSec = 0.1f;
    public float MoveRandom = 0.1f;
    public float ShootRandom = 0.1f;
    /// <summary>
    /// Starts at 0, so the enemy stands still until the first direction draw.
    /// </summary>
    int direction = 0;
    Vector3 offScreenPos = new Vector3(-1000, 0, 0);
	// Use this for initialization
	void Start () {
        StartCoroutine(Step());
    }

    void Update () {
		
	}

    void OnTriggerEnter2D(Collider2D other)
    {
        myArmyFactory.EnemyDies();
        GameObject explosion = (GameObject)Instantiate(myExplosionPrefab, this.transform.position, Quaternion.identity);
        explosion.SetActive(true);
        this.transform.position = offScreenPos;
        StartCoroutine(StartNew());
    }

    IEnumerator StartNew ()
    {
                yield return new WaitForSeconds (1);
                this.transform.position = new Vector3 (Mathf.Floor (Random.Range (minX, maxX)), 34, 0);
    }

    IEnumerator Step(){
        while (true) 
        {
            // While parked at offScreenPos the enemy neither moves nor shoots, until StartNew
            // moves it back.
            if (this.transform.position != offScreenPos)
            {
                if (Random.value < MoveRandom)
                {
                    // Rounding a draw in -1.5..1.5 mostly gives -1, 0 or 1; a 0 is redrawn once,
                    // so standing still is possible but rarer.
                    direction = (int)Mathf.Round(Random.Range(-1.5f, 1.5f));
                    if (direction == 0)
                    {
                        direction = (int)Mathf.Round(Random.Range(-1.5f, 1.5f));
                    }
                }

                float newX = this.transform.position.x + direction;

                //test for being at the edges
                newX = Mathf.Clamp(newX, minX, maxX);

                // An edge forces the direction inward, e.g. at x 70 it becomes -1.
                if (newX == maxX)
                {
                    direction = -1;
                }
                if (newX == minX)
                {
                    direction = 1;
                }

                //update our gameobject position
                this.transform.position = new Vector3(newX, 34, 0);

                //chance to shoot
                if (Random.value < ShootRandom)
                {
                    Vector3 pos = new Vector3(this.transform.position.x, this.transform.position.y - 6, this.transform.position.z);
                    GameObject bullet = (GameObject)Instantiate(myBullet, pos, Quaternion.identity);
                    bullet.GetComponent<Bullet>().Activate();
                }
            }

            yield return new WaitForSeconds(waitSec);
        }
        
    }
}
