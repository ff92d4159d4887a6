/*
 * Handles a hit on one army unit. Any trigger contact spawns an explosion and destroys the other
 * object. It then drops the unit from the factory's list, so an empty list ends the game.
 */
using UnityEngine;

public class LiberatorUnit : MonoBehaviour {

    public GameObject myExplosionPrefab;
    public ArmyFactory myArmyFactory;
    public int column;
	// Use this for initialization
	void Start () {
		
    }
    
    // Update is called once per frame
    void Update () {
		
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        GameObject explosion = (GameObject)Instantiate(myExplosionPrefab, this.transform.position, Quaternion.identity);
        explosion.SetActive(true);
        Destroy(other.gameObject);
        myArmyFactory.Liberators.Remove(this.gameObject);
        Destroy(this.gameObject, 0.05f);
    }

}
