/*
 * Coordinates entry into and exit from mini-games through a scene-wide Instance. startMiniGame
 * marks a game as running, and half a second later BlinkEnd1 saves the player's pose and move
 * type. For SuperMan and Flight, BlinkEnd1 spawns the prefab at once; for Flight2 and Gold, it
 * asks the terrain to begin a mini-game and Update waits for the track change before spawning.
 * MiniGameEnd plays a blink for the terrain-based types, and half a second later BlinkEnd2 ends
 * the game, restores the player and camera and destroys the spawned object.
 */
using Holoville.HOTween;
using UnityEngine;

public class KMiniGameManager : MonoBehaviour
{
	public enum MiniGameType
	{
		SuperMan,
		Flight,
        Flight2,
        Glod
	}
	
	public static KMiniGameManager Instance;
	
	public GameObject MGSuperMan;
	public GameObject MGFlight;
    public GameObject MGFlight2;
    public GameObject MGGold;

	[HideInInspector]
	KIMiniGame kIMiniGame;

    GameObject miniGame;
	
	public Vector3 gamePos;
	/// <summary>
	/// Captured in BlinkEnd1; only the SuperMan and Flight teardown puts the saved position and
	/// rotation back, while every type restores lastMoveType.
	/// </summary>
	Vector3 playerLastPos;
	Quaternion playerLastRotation;
	float playerLastSpeed;
	
	public bool isInMiniGame;
	
	
	
	float duration;

    KPlayerController.MoveType lastMoveType;

	MiniGameType miniGameType;
	
	void Awake()
	{
		Instance = this;
	}
	
	public void startMiniGame(float duration, MiniGameType miniGameType = MiniGameType.SuperMan)
	{

        // Because the flag is set before the delayed start, a second call made during the
        // half-second wait is ignored as well.
        if (isInMiniGame)
        {
            return;
        }

        KGameManager.Instance.fiexdTimeScale = 1;

		isInMiniGame = true;

        this.miniGameType = miniGameType;

        this.duration = duration;

        // Invoke finds the method by its string name, so renaming BlinkEnd1 also requires changing
        // this string.
        Invoke("BlinkEnd1", 0.5f);
	}

    void BlinkEnd1()
    {
        playerLastPos = KPlayer.Instance._transform.position;
        playerLastRotation = KPlayer.Instance._transform.rotation;
        playerLastSpeed = KPlayer.Instance.kPlayerController.speed;
        lastMoveType = KPlayer.Instance.kPlayerController.moveType;

        switch (miniGameType)
        {
            case MiniGameType.SuperMan:

                miniGame = GameObject.Instantiate(MGSuperMan) as GameObject;
                kIMiniGame = miniGame.GetComponent<KIMiniGame>();

                kIMiniGame.transform.position = gamePos = new Vector3(9999, 0, 9999);

                kIMiniGame.SetPlayer(KPlayer.Instance);
                
                
                
                
                KBGMPlayManager.Instance.StopBGMusic();
                KBGMPlayManager.Instance.PlayBGMusic("miniGame");

                break;
            case MiniGameType.Flight:
                miniGame = GameObject.Instantiate(MGFlight) as GameObject;
                kIMiniGame = miniGame.GetComponent<KIMiniGame>();
                
                kIMiniGame.transform.position = gamePos = new Vector3(9999, 9999, 0);
                
                kIMiniGame.SetPlayer(KPlayer.Instance);
                
                KBGMPlayManager.Instance.StopBGMusic();
                KBGMPlayManager.Instance.PlayBGMusic("miniGame");

                break;
            case MiniGameType.Flight2:
				Debug.Log("Flight2");

                // Flight2 and Gold save the controller's move state here and read it back in
                // BlinkEnd2; their prefab is spawned later, in Update.
                KPlayer.Instance.kPlayerController.saveMoveState();

                KTerrain.Instance.BeginMiniGame(2);

                startCheckTrack = true;
               
                break;
            case MiniGameType.Glod:
                Debug.Log("Glod");

                KPlayer.Instance.kPlayerController.saveMoveState();

                KTerrain.Instance.BeginMiniGame(3);

                startCheckTrack = true;


                break;
        }

    }

    /// <summary>
    /// Set only by the Flight2 and Gold branches; while it is true, Update polls ChangeTrack on
    /// every frame.
    /// </summary>
    private bool startCheckTrack = false;

    public void Update()
    {
        if (startCheckTrack)
        {
            // Spawning waits for the first frame on which ChangeTrack returns true; the flag is
            // cleared first, so this block runs once per game.
            if (KPlayer.Instance.kPlayerController.ChangeTrack())
            {
                startCheckTrack = false;

                KBGMPlayManager.Instance.StopBGMusic();
                KBGMPlayManager.Instance.PlayBGMusic("miniGame");


                switch (miniGameType)
                {
                    case MiniGameType.Flight2:
                        
                        miniGame = GameObject.Instantiate(MGFlight2) as GameObject;
                        
                        break;
                    case MiniGameType.Glod:

                        miniGame = GameObject.Instantiate(MGGold) as GameObject;

                        break;
                    
                }

                kIMiniGame = miniGame.GetComponent<KIMiniGame>(); 
              
                kIMiniGame.SetPlayer(KPlayer.Instance);

                
            }
        }



    }

	public void MiniGameEnd()
	{
        // Only the terrain-based types play a camera blink; SuperMan and Flight go straight to the
        // delayed teardown.
        switch (miniGameType)
        {
            case MiniGameType.Flight2:
                KGameCamera.Instance.BlinkToBonusTime();
                break;
            case MiniGameType.Glod:
                KGameCamera.Instance.BlinkToGold();
                break;

        }
        
        // Teardown runs half a second later, also called by its string name.
        Invoke("BlinkEnd2", 0.5f);
	}
	
	void BlinkEnd2()
	{
        KGameManager.Instance.fiexdTimeScale = -1;

        switch (miniGameType)
        {
			case MiniGameType.SuperMan:
			case MiniGameType.Flight:
                KSoundManager.StopMusic();
                KBGMPlayManager.Instance.PlayBGMusic("BGM01");
                kIMiniGame.EndGame();
			kIMiniGame=null;

			KIGameMode.Instance.Flash(5);
			
			// The player is put back exactly where BlinkEnd1 found it before the saved move mode
			// is restored.
			KPlayer.Instance._transform.position = playerLastPos;
			KPlayer.Instance._transform.rotation = playerLastRotation;
			KPlayer.Instance.kPlayerController.ChangeMoveMode(lastMoveType, true);
			KGameCamera.Instance.target = KPlayer.Instance._transform;
			
			KGameCamera.Instance.ChangeLastState("P_Normal");
			KIGameMode.Instance.BackFromMiniGame();
			Destroy(miniGame);

			break;
                case MiniGameType.Flight2:

			// The terrain mini-game ends and the saved move state is read back before the player
			// is repositioned.
			KTerrain.Instance.EndMiniGame();
                        
			KPlayer.Instance.kPlayerController.readMoveState();

                KSoundManager.StopMusic();
                KBGMPlayManager.Instance.PlayBGMusic("BGM01");
                kIMiniGame.EndGame();
                kIMiniGame = null;

                KIGameMode.Instance.Flash(5);

                // The player and transformHelper go 100 units above the controller's movePosition
                // instead of to a saved pose.
                KPlayer.Instance._transform.position = KPlayer.Instance.kPlayerController.transformHelper.position = KPlayer.Instance.kPlayerController.movePosition + Vector3.up * 100;
                KPlayer.Instance.kPlayerController.ChangeMoveMode(lastMoveType, true);
                KGameCamera.Instance.target = KPlayer.Instance._transform;

                KGameCamera.Instance.ChangeLastState("P_Normal");
                KIGameMode.Instance.BackFromMiniGame();
                Destroy(miniGame);

			break;
                case MiniGameType.Glod:
                KTerrain.Instance.EndMiniGame();

			KPlayer.Instance.kPlayerController.readMoveState();

                KSoundManager.StopMusic();
                KBGMPlayManager.Instance.PlayBGMusic("BGM01");
                kIMiniGame.EndGame();
                kIMiniGame = null;

                KIGameMode.Instance.Flash(5);

                // The Gold game returns the player the same way: 100 units above movePosition.
                KPlayer.Instance._transform.position = KPlayer.Instance.kPlayerController.transformHelper.position = KPlayer.Instance.kPlayerController.movePosition + Vector3.up * 100;
                KPlayer.Instance.kPlayerController.ChangeMoveMode(lastMoveType, true);

                KGameCamera.Instance.target = KPlayer.Instance._transform;

                KGameCamera.Instance.ChangeLastState("P_Normal");
                KIGameMode.Instance.BackFromMiniGame();
                Destroy(miniGame);

                // Only Gold schedules the difficulty effect, two seconds after teardown.
                Invoke("difficulty_IncreaseFx", 2);

                break;
        }

		

		// Cleared last, so a new startMiniGame is accepted only after all of the teardown above.
		isInMiniGame = false;
	}

	private void difficulty_IncreaseFx()
	{
		((KTestLevelUIController)KNGUIController.Instance).PlayCameraFx("difficulty_IncreaseFx");
	}
}
