using UnityEngine;
using System.Collections;

public class Bullet : MonoBehaviour {
    //movement direction can be manipulated with speed by setting it in Inspector, default is 1 = moving up
    public float speed = 1; 

    public float WaitPeriod = 0.05f;

    public void Activate ()
    {
        StartCoroutine (Step ());
    }

    //Makes the bullet move vertically at a fixed period and destroys it when it passes the top or bottom of the screen
    IEnumerator Step ()
    {
        while (true) 
        {
            // Each step moves speed native pixels; a negative speed moves the bullet down.
            transform.position = new Vector3 (transform.position.x, transform.position.y + speed, transform.position.z);
            if (transform.position.y >= 80 || transform.position.y <= -80) {
                Destroy (gameObject);
            }
            yield return new WaitForSeconds (WaitPeriod);
        }
        
    }


}
