using UnityEngine;

/// <summary>
/// Shows the story screen until any key is pressed, then enables the game and removes itself.
/// </summary>
public class GameStarter : MonoBehaviour {
    public GameObject Story;
    public GameObject GameManager;
    // Use this for initialization
    void Start () {
        GameManager.SetActive(false);
        Story.SetActive(true);
    }
	
    // Update is called once per frame
    void Update () {
        if (Input.anyKey){
            Story.SetActive(false);
            GameManager.SetActive(true);
            Destroy(this.gameObject);
        }
    }
}
