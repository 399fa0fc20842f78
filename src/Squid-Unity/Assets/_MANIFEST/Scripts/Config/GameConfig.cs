using UnityEngine;

public class GameConfig : MonoBehaviour {

	public GameMode gameStartMode;

	public GameConfig(){
	}
	
	
	
	// Use this for initialization
	public void Start () {
		Game.getInstance().SetMode( gameStartMode );
	}
	
	// Update is called once per frame
	public void Update () {
	
	}
}
