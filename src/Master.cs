/*
 * Drives a networked bullet-hell wave sequence from the server: the string in Wave names the next
 * wave, Update starts the matching coroutine once, and that coroutine fires bullets in phases,
 * then writes the next wave name back into Wave. The coroutines share Quantity, BulletSpeed,
 * TimeBetweenShots, CurrentBullet and SpawnPoint, so each one resets them before firing and
 * changes them as its phases advance. Bullets come from spawn points gathered in Start, and
 * SpawnBullet network-instantiates them so every peer sees them. Countdown and wave-complete
 * banners are shown on every peer through the RenderButtons RPC.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Master : MonoBehaviour {
	
	/// <summary>
	/// Parents of the spawn points; only their child counts are read, and the points themselves are
	/// found by name.
	/// </summary>
	public Transform		Bottom;
	public Transform		Top;
	public Transform		Left;
	public Transform		Right;
	
	/// <summary>
	/// Holds the spawn points in order: Bottom points first, then Top, then Left, then Right.
	/// </summary>
	Transform[]				LinePatternPoints;
	/// <summary>
	/// Read by SpawnBullet for the bullet's rotation, so every caller assigns it just before
	/// firing.
	/// </summary>
	Transform				SpawnPoint;
	
	/// <summary>
	/// Acts as the wave state. Update starts the wave this names and clears it, and each wave
	/// coroutine sets the next name when it ends.
	/// </summary>
	string					Wave					= "Wave: Beginner";
	string[]				RandomWave;
	
	/// <summary>
	/// Update does nothing until this is true; nothing shown here sets it.
	/// </summary>
	public bool				start;
	
	/// <summary>
	/// Number of loop iterations for the running wave. Diagonal sets it to 0 to end its loop early.
	/// </summary>
	int						Quantity;
	
	public GameObject		NormalBullet;
	public GameObject		BouncyBullet;
	public GameObject		LaserBullet;
	public GameObject		EmitterBullet;
	public GameObject		SeperatingBullet;
	public GameObject		TronBullet;
	GameObject				CurrentBullet;
	
	float					BulletSpeed				= 15f;
	float					TimeBetweenShots			= 0.5f;
	
	public GameObject		numOne;
	public GameObject		numTwo;
	public GameObject		numThree;
	public GameObject		go;
	
	public GameObject		waveOneComplete;
	public GameObject		waveTwoComplete;
	public GameObject		waveThreeComplete;
	
	/// <summary>
	/// Runs on every peer. It first shows the wave-complete banner named by ShowWaveComplete, then,
	/// if ShowBeginning is true, the 3-2-1-go countdown, which lasts 3.5 s in total. Callers wait
	/// those same 3.5 s after the countdown call, so firing starts as "go" hides.
	/// </summary>
	[RPC] IEnumerator RenderButtons(bool ShowBeginning, string ShowWaveComplete) {
		if (ShowWaveComplete == "Wave1") {
			waveOneComplete.active = true;
			yield return new WaitForSeconds(3);
			waveOneComplete.active = false;
		}	
		if (ShowWaveComplete == "Wave2") {
			waveTwoComplete.active = true;
			yield return new WaitForSeconds(3);
			waveTwoComplete.active = false;
		}
		if (ShowWaveComplete == "Wave3") {
			waveThreeComplete.active = true;
			yield return new WaitForSeconds(1.5f);
			waveThreeComplete.active = false;
		}
		if (ShowBeginning) {
			numThree.active = true;
			yield return new WaitForSeconds(1);
			numThree.active = false;
			numTwo.active = true;
			yield return new WaitForSeconds(1);
			numTwo.active = false;
			numOne.active = true;
			yield return new WaitForSeconds(1);
			numOne.active = false;
			go.active = true;
			yield return new WaitForSeconds(0.5f);
			go.active = false;
		}
	}
	
	
	
	
	
	void Start() {
		// Only the server runs the wave logic; on clients the component is disabled, so Update
		// never starts a wave there.
		if(!Network.isServer) enabled=false;
		CurrentBullet = NormalBullet;

		LinePatternPoints = new Transform[22];
		RandomWave = new string[] {"Lines", "Diagonal", "Emitter", "Square", "RandomPattern", "Fan"}; 
		
		int count = 0;
		// Each loop writes after the ones before it. When a loop ends, its counter equals that
		// parent's child count, so it becomes the next offset. For example, with 6 Bottom children
		// and 7 Top children, "Top0" is stored at index 6 and "Left0" at 13.
		for (count = 0; count < Bottom.childCount; count++) {
			SpawnPoint = GameObject.Find("Bottom" + count).transform;
			LinePatternPoints[count] = SpawnPoint;
		}
		int count2 = 0;
		for (count2 = 0; count2 < Top.childCount; count2++) {
			SpawnPoint = GameObject.Find("Top" + count2).transform;
			LinePatternPoints[count+count2] = SpawnPoint;
		}
		int count3 = 0;
		for (count3 = 0; count3 < Left.childCount; count3++) {
			SpawnPoint = GameObject.Find("Left" + count3).transform;
			LinePatternPoints[count+count2+count3] = SpawnPoint;
		}
		for (int count4 = 0; count4 < Right.childCount; count4++) {
			SpawnPoint = GameObject.Find("Right" + count4).transform;
			LinePatternPoints[count+count2+count3+count4] = SpawnPoint;
		}
		Wave = "Wave: Beginner";
	}
	
	void Update() {
		if (start)
		{
			
		// Clearing Wave right after StartCoroutine keeps a wave from starting again on the next
		// frame. The running coroutine later sets the next name.
		if (Wave == "Wave: Beginner") {
			StartCoroutine(Lines("Beginner"));
			Wave = string.Empty;
		}
		if (Wave == "Wave: Beginner2") {
			StartCoroutine(Emitter("Beginner2"));
			Wave = string.Empty;
		}
		if (Wave == "Wave: Medium") {
			StartCoroutine(Diagonal("Medium"));
			Wave = string.Empty;
		}
		if (Wave == "Wave: Hard") {
			StartCoroutine(Diagonal("Hard"));
			Wave = string.Empty;
		}
		}
	}
	
	
	/// <summary>
	/// With Beginner (75 shots): Phase2 starts at i=12 (75/6 in integer division), Phase3 at i=25
	/// and Phase4 at i=50. The phase checks are separate ifs, so on a switching iteration the new
	/// phase also fires in that same iteration.
	/// </summary>
	IEnumerator Lines( string difficulty ) {
		string phase = "Phase1";
		int RandomRange = 0;
		
		if (difficulty == "Beginner") {
			// 5 s pause, then the countdown on all peers, then 3.5 s until it finishes.
			yield return new WaitForSeconds(5);
			networkView.RPC( "RenderButtons", RPCMode.All, true, string.Empty );
			yield return new WaitForSeconds(3.5f);
			Quantity = 75;
			BulletSpeed = 12;
			TimeBetweenShots = 0.4f;
		}
			
		
		if (difficulty == "Medium") {
			
			Quantity = 150;
			BulletSpeed = 20;
			TimeBetweenShots = 0.3f;
			
			
		}
		if (difficulty == "Hard") {
			Quantity = 200;
			BulletSpeed = 25;
			TimeBetweenShots = 0.2f;
			
		}
				
				
		
		for( int i = 0; i < Quantity; i++ ) {

			yield return new WaitForSeconds(TimeBetweenShots);
			
			if (phase == "Phase1") {
				// Random.Range with ints excludes the maximum, so only indices 0-4 are chosen, all
				// firing along +z.
				RandomRange = Random.Range(0,5);
				SpawnPoint = LinePatternPoints[RandomRange];
				SpawnBullet(SpawnPoint.position, new Vector3(0, 0, 1));
				if (i >= Quantity/6) {
					phase = "Phase2";
					// For Beginner, 0.4 s becomes 0.35 s here and 0.25 s in Phase4.
					TimeBetweenShots -= 0.05f;
				}
			}
			if (phase == "Phase2") {
				// Gives 0-11: indices 0-5 fire toward +z and 6-11 toward -z.
				RandomRange = Random.Range(0,12);
				SpawnPoint = LinePatternPoints[RandomRange];
				if (RandomRange == 0 || RandomRange == 1 || RandomRange == 2 || RandomRange == 3 || RandomRange == 4 || RandomRange == 5) {
					SpawnBullet(SpawnPoint.position, new Vector3(0, 0, 1));
				}
				if (RandomRange == 6 || RandomRange == 7 || RandomRange == 8 || RandomRange == 9 || RandomRange == 10 || RandomRange == 11 || RandomRange == 12) {
					SpawnBullet(SpawnPoint.position, new Vector3(0, 0, -1));
				}
				if (i >= Quantity/3) {
					BulletSpeed += 3;
					phase = "Phase3";
				}
			}
			if (phase == "Phase3") {
				// Gives 0-20, so index 21 is only reached by the Phase4 sweep.
				RandomRange = Random.Range(0,21);
				SpawnPoint = LinePatternPoints[RandomRange];
				if (RandomRange == 0 || RandomRange == 1 || RandomRange == 2 || RandomRange == 3 || RandomRange == 4 || RandomRange == 5) {
					SpawnBullet(SpawnPoint.position, new Vector3(0, 0, 1));
				}
				if (RandomRange == 6 || RandomRange == 7 || RandomRange == 8 || RandomRange == 9 || RandomRange == 10 || RandomRange == 11 || RandomRange == 12) {
					SpawnBullet(SpawnPoint.position, new Vector3(0, 0, -1));
				}
				if (RandomRange == 13 || RandomRange == 14 || RandomRange == 15 || RandomRange == 16) {
					SpawnBullet(SpawnPoint.position, new Vector3(1, 0, 0));
				}
				if (RandomRange == 17 || RandomRange == 18 || RandomRange == 19 || RandomRange == 20 || RandomRange == 21) {
					SpawnBullet(SpawnPoint.position, new Vector3(-1, 0, 0));
				}
				
				if (i >= Quantity/1.5f) {
					phase = "Phase4";
					BulletSpeed += 1;
					TimeBetweenShots -= 0.1f;
					// Resets the index so the Phase4 sweep starts at point 0 on this same
					// iteration.
					RandomRange = 0;
				}
			}
			// Walks the points in order, not at random. After index 21 the value goes to -1, and
			// the increment below brings it back to 0.
			if (phase == "Phase4") {
				SpawnPoint = LinePatternPoints[RandomRange];
				if (RandomRange == 0 || RandomRange == 1 || RandomRange == 2 || RandomRange == 3 || RandomRange == 4 || RandomRange == 5) {
					SpawnBullet(SpawnPoint.position, new Vector3(0, 0, 1));
				}
				if (RandomRange == 6 || RandomRange == 7 || RandomRange == 8 || RandomRange == 9 || RandomRange == 10 || RandomRange == 11 || RandomRange == 12) {
					SpawnBullet(SpawnPoint.position, new Vector3(0, 0, -1));
				}
				if (RandomRange == 13 || RandomRange == 14 || RandomRange == 15 || RandomRange == 16) {
					SpawnBullet(SpawnPoint.position, new Vector3(1, 0, 0));
				}
				if (RandomRange == 17 || RandomRange == 18 || RandomRange == 19 || RandomRange == 20 || RandomRange == 21) {
					SpawnBullet(SpawnPoint.position, new Vector3(-1, 0, 0));
				}
				if (RandomRange >= 21) {
					RandomRange = -1;
				}
				// With Beginner's 75 shots, this holds only on the last iteration, so Medium is
				// queued as the loop ends.
				if (i >= 74) {
					Wave = "Wave: Medium";
					
				}
				
				RandomRange += 1;
				
				
			}
			
			
		}
		
		
	}
	
	/// <summary>
	/// With Medium (150 shots): Phase2 begins at i=10, Phase3 at i=15, Phase4 at i=50 and Phase5 at
	/// i=100. Leaving Phase1 and leaving Phase3 add extra pauses of 1 s and 2 s.
	/// </summary>
	IEnumerator Diagonal( string difficulty ) {
		string phase = "Phase1";
		int count = 0;
		int RandomRange = 0;
		
		if (difficulty == "Beginner") {
			Quantity = 100;
			BulletSpeed = 15;
			TimeBetweenShots = 0.4f;
			yield return new WaitForSeconds(10);
		}
		if (difficulty == "Medium") {
			networkView.RPC( "RenderButtons", RPCMode.All, false, "Wave1" );
			yield return new WaitForSeconds(5);
			networkView.RPC( "RenderButtons", RPCMode.All, true, string.Empty );
			yield return new WaitForSeconds(3.5f);
			Quantity = 150;
			BulletSpeed = 20;
			TimeBetweenShots = 0.35f;
			
		}
		if (difficulty == "Hard") {
			// Hard fires bouncy bullets. The bullet type stays set for later waves, since only
			// Emitter changes CurrentBullet again.
			CurrentBullet = BouncyBullet;
			networkView.RPC( "RenderButtons", RPCMode.All, false, "Wave3" );
			yield return new WaitForSeconds(5);
			networkView.RPC( "RenderButtons", RPCMode.All, true, string.Empty );
			yield return new WaitForSeconds(3.5f);
			Quantity = 150;
			BulletSpeed = 30;
			TimeBetweenShots = 0.15f;
			
		}
		
		for( int i = 0; i < Quantity; i++ ) {
			yield return new WaitForSeconds(TimeBetweenShots);
			if (phase == "Phase1") {
				// Int range gives points 3 or 4, aimed toward -x and +z.
				SpawnPoint = LinePatternPoints[Random.Range(3,5)];
				SpawnBullet(SpawnPoint.position, new Vector3(Random.Range(-1,-.3f),0,Random.Range(.3f,1)));
				if (i >= Quantity/15) {
					yield return new WaitForSeconds(1);
					phase = "Phase2";
				}
			}
			
			if (phase == "Phase2") {
				SpawnPoint = LinePatternPoints[Random.Range(0,3)];
				SpawnBullet(SpawnPoint.position, new Vector3(Random.Range(1,.3f),0,Random.Range(.3f,1)));
				if (i >= Quantity/10) {
					phase = "Phase3";
				}
			}
			if (phase == "Phase3") {
				
				RandomRange = Random.Range(0,5);
				SpawnPoint = LinePatternPoints[RandomRange];
				if (RandomRange == 0 || RandomRange == 1 || RandomRange == 2) {
					SpawnBullet(SpawnPoint.position, new Vector3(Random.Range(1,.2f),0,Random.Range(.2f,1)));
				}
				if (RandomRange == 3 || RandomRange == 4 || RandomRange == 5) {
					SpawnBullet(SpawnPoint.position, new Vector3(Random.Range(-1,-.2f),0,Random.Range(.2f,1)));
				}
				if (i >= Quantity/3) {
					yield return new WaitForSeconds(2);
					BulletSpeed += 1;
					phase = "Phase4";
				}
			}
			if (phase == "Phase4") {
				SpawnPoint = LinePatternPoints[Random.Range(0,12)];
				// Picks the direction by comparing against the stored points, so the sign of x and
				// z depends on which group the chosen index is in.
				if (SpawnPoint == LinePatternPoints[0] || SpawnPoint == LinePatternPoints[1] || SpawnPoint == LinePatternPoints[2]) {
					SpawnBullet(SpawnPoint.position, new Vector3(Random.Range(1,.2f),0,Random.Range(.2f,1.5f)));
				}
				if (SpawnPoint == LinePatternPoints[3] || SpawnPoint == LinePatternPoints[4] || SpawnPoint == LinePatternPoints[5]) {
					SpawnBullet(SpawnPoint.position, new Vector3(Random.Range(-1,-.2f),0,Random.Range(.2f,1.5f)));
				}
				if (SpawnPoint == LinePatternPoints[6] || SpawnPoint == LinePatternPoints[7] || SpawnPoint == LinePatternPoints[8]) {
					SpawnBullet(SpawnPoint.position, new Vector3(Random.Range(1,.2f),0,Random.Range(-.2f,-1.5f)));
				}
				if (SpawnPoint == LinePatternPoints[9] || SpawnPoint == LinePatternPoints[10] || SpawnPoint == LinePatternPoints[11] || SpawnPoint == LinePatternPoints[12]) {
					SpawnBullet(SpawnPoint.position, new Vector3(Random.Range(-1,-.2f),0,Random.Range(-.2f,-1.5f)));
				}
				if (i >= Quantity/1.5f) {
					phase = "Phase5";
					// Slow bullets for the set volleys that follow.
					BulletSpeed = 5;
				}
			}
			// Waits 5 s, then fires two volleys from points 0-12 in opposing diagonals, 26 bullets
			// per round.
			if (phase == "Phase5") {
				yield return new WaitForSeconds(5);
				SpawnPoint = LinePatternPoints[0];
				SpawnBullet(SpawnPoint.position, new Vector3(1, 0, 1));
				SpawnPoint = LinePatternPoints[1];
				SpawnBullet(SpawnPoint.position, new Vector3(1, 0, 1));
				SpawnPoint = LinePatternPoints[2];
				SpawnBullet(SpawnPoint.position, new Vector3(1, 0, 1));
				SpawnPoint = LinePatternPoints[3];
				SpawnBullet(SpawnPoint.position, new Vector3(1, 0, 1));
				SpawnPoint = LinePatternPoints[4];
				SpawnBullet(SpawnPoint.position, new Vector3(1, 0, 1));
				SpawnPoint = LinePatternPoints[5];
				SpawnBullet(SpawnPoint.position, new Vector3(1, 0, 1));
				SpawnPoint = LinePatternPoints[6];
				SpawnBullet(SpawnPoint.position, new Vector3(1, 0, 1));
				SpawnPoint = LinePatternPoints[7];
				SpawnBullet(SpawnPoint.position, new Vector3(-1, 0, -1));
				SpawnPoint = LinePatternPoints[8];
				SpawnBullet(SpawnPoint.position, new Vector3(-1, 0, -1));
				SpawnPoint = LinePatternPoints[9];
				SpawnBullet(SpawnPoint.position, new Vector3(-1, 0, -1));
				SpawnPoint = LinePatternPoints[10];
				SpawnBullet(SpawnPoint.position, new Vector3(-1, 0, -1));
				SpawnPoint = LinePatternPoints[11];
				SpawnBullet(SpawnPoint.position, new Vector3(-1, 0, -1));
				SpawnPoint = LinePatternPoints[12];
				SpawnBullet(SpawnPoint.position, new Vector3(-1, 0, -1));
				
				SpawnPoint = LinePatternPoints[0];
				SpawnBullet(SpawnPoint.position, new Vector3(1, 0, -1));
				SpawnPoint = LinePatternPoints[1];
				SpawnBullet(SpawnPoint.position, new Vector3(-1, 0, 1));
				SpawnPoint = LinePatternPoints[2];
				SpawnBullet(SpawnPoint.position, new Vector3(-1, 0, 1));
				SpawnPoint = LinePatternPoints[3];
				SpawnBullet(SpawnPoint.position, new Vector3(-1, 0, 1));
				SpawnPoint = LinePatternPoints[4];
				SpawnBullet(SpawnPoint.position, new Vector3(-1, 0, 1));
				SpawnPoint = LinePatternPoints[5];
				SpawnBullet(SpawnPoint.position, new Vector3(-1, 0, 1));
				SpawnPoint = LinePatternPoints[6];
				SpawnBullet(SpawnPoint.position, new Vector3(-1, 0, 1));
				SpawnPoint = LinePatternPoints[7];
				SpawnBullet(SpawnPoint.position, new Vector3(1, 0, -1));
				SpawnPoint = LinePatternPoints[8];
				SpawnBullet(SpawnPoint.position, new Vector3(1, 0, -1));
				SpawnPoint = LinePatternPoints[9];
				SpawnBullet(SpawnPoint.position, new Vector3(1, 0, -1));
				SpawnPoint = LinePatternPoints[10];
				SpawnBullet(SpawnPoint.position, new Vector3(1, 0, -1));
				SpawnPoint = LinePatternPoints[11];
				SpawnBullet(SpawnPoint.position, new Vector3(1, 0, -1));
				SpawnPoint = LinePatternPoints[12];
				SpawnBullet(SpawnPoint.position, new Vector3(1, 0, -1));
				
				count += 1;
				// After the third round, Quantity = 0 ends the for loop and queues the Emitter
				// wave, whichever difficulty ran.
				if (count > 2) {
					Quantity = 0;
					Wave = "Wave: Beginner2";
					print ("JUMPING TO NEXT");
				}
			}
		}
	}
	
	/// <summary>
	/// Sets CurrentBullet before any wait, so the emitter prefab applies from the moment the wave
	/// starts.
	/// </summary>
	IEnumerator Emitter( string difficulty ) {
		CurrentBullet = EmitterBullet;
		
		string phase = "Phase1";
		int count = 0;
		
		if (difficulty == "Beginner2") {
			networkView.RPC( "RenderButtons", RPCMode.All, false, "Wave2" );
			yield return new WaitForSeconds(5);
			networkView.RPC( "RenderButtons", RPCMode.All, true, string.Empty );
			yield return new WaitForSeconds(3.5f);
			Quantity = 100;
			BulletSpeed = 15;
			TimeBetweenShots = 0.4f;
			
		}
		
		for( int i = 0; i < Quantity; i++ ) {
			yield return new WaitForSeconds(TimeBetweenShots);
			if (phase == "Phase1") {
				
				SpawnPoint = LinePatternPoints[0];
				// Direction 0.01 times speed 15 gives a velocity change of only 0.15 along +z, so
				// the bullet barely moves.
				SpawnBullet(SpawnPoint.position, new Vector3(0,0,.01f));
				// Each cycle takes 0.4 s plus 4 s. After 4 cycles, about 17.6 s of firing, Hard is
				// queued.
				yield return new WaitForSeconds(4);
				count += 1;
				if (count >= 4) {
					Wave = "Wave: Hard";
					// Pushes i past Quantity so the loop exits after this iteration.
					i = 999;
					
				}
				
			}
			
		}
				
		
	}
	
	[RPC] void Fan( string difficulty ) {
		
	}
	[RPC] void Square( string difficulty ) {
		
	}
	[RPC] void RandomPattern( string difficulty ) {
		
	}
	
	/// <summary>
	/// Creates the bullet through Network.Instantiate so it appears on all peers. Its rotation
	/// comes from the SpawnPoint field, not from the spawnpoint parameter. ForceMode.VelocityChange
	/// ignores mass, and the direction is not normalized: (1,0,1) at speed 5 gives a speed of about
	/// 7.07.
	/// </summary>
	void SpawnBullet( Vector3 spawnpoint, Vector3 DirectionAngle ) {
		GameObject Projectile = (GameObject)Network.Instantiate (CurrentBullet, spawnpoint, SpawnPoint.rotation, 1);
		
		Projectile.rigidbody.AddForce(DirectionAngle * BulletSpeed, ForceMode.VelocityChange);
	}
}
