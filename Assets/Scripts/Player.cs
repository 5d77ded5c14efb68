/*
 * Drives the stage's player character. Init loads per-stage sprite frames and computes the start
 * point. Update then picks an animation from horizontal velocity and advances one frame per call.
 * Button handlers call OnMove and OnJump, collisions reset the jump count, and edge triggers wrap
 * the player across the screen. Once StageManager reports clear or death, the position is frozen.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
		/// <summary>
		/// OnJump increments jumpCount before this check, so the third press without landing
		/// returns without adding force.
		/// </summary>
		public const int MAX_JUMPCOUNT = 2;
		
		DataManager DM;
		PlayerButtonManager PM;
		StageManager SM;
		SpriteRenderer SR;
		public string enterName = string.Empty;
		public string exitName = string.Empty;
		
		public string anim = string.Empty;
		/// <summary>
		/// Array lengths set where animeCounter wraps in DrawAnimation.
		/// </summary>
		Sprite[] left = new Sprite[6];
		Sprite[] right = new Sprite[6];
		Sprite[] jump = new Sprite[5];
		Sprite[] normal = new Sprite[1];
		Vector2 v;
		public int jumpCount;
		bool isUpdate;
		bool isSlow;
		Animator Anim;
		Rigidbody2D rb2d;
		int animeCounter;
		float interval;
		Vector3 lastPos;
		bool isEnd;

		// Use this for initialization
		void Start ()
		{
				DM = DataManager.Instance;
				PM = PlayerButtonManager.Instance;
				SM = StageManager.Instance;	
				SR = GetComponent<SpriteRenderer> ();
				rb2d = GetComponent<Rigidbody2D> ();

				anim = string.Empty;
				animeCounter = 0;
				Init ();
						
		}
	
		// Update is called once per frame
		void Update () {
				if (!isUpdate)
						return;
				// Once the player sits exactly at the start point v with z -5.1, its CommonSetting
				// is disabled.
				if(transform.position == new Vector3(v.x,v.y,-5.1f))
						GetComponent<CommonSetting>().enabled = false;
			
				// After clear or death, the position is pinned to the first frame's value every
				// Update.
				if(isEnd) {
						transform.position = lastPos;
						return;
				}
				if(SM.isClear || SM.isDead){
						lastPos = transform.position;
						isEnd = true;
						return;
				}
				
				// A velocity within ±0.1 keeps "Jump" until landing clears it; otherwise it
				// returns to the idle frame.
				if (rb2d.velocity.x > 0.1f) {
						anim = "MoveRight";
				} else if (rb2d.velocity.x < -0.1f) {
						anim = "MoveLeft";
				} else if(anim != "Jump"){
						anim = string.Empty;
				}
				DrawAnimation ();
		}
	
		//メインキャラの歩くやつ
		void DrawAnimation ()
		{
				
				// One counter serves all animations. On a switch it wraps only if it overruns the
				// new array, so moving right at frame 4 then jumping shows jump4 next.
				switch (anim) {
				case "":
						if (animeCounter >= normal.Length)
								animeCounter = 0;
						SR.sprite = normal [animeCounter];
						break;
				case "MoveRight":				
						if (animeCounter >= right.Length)
								animeCounter = 0;
						SR.sprite = right [animeCounter];
						break;
				case "MoveLeft":
						if (animeCounter >= left.Length)
								animeCounter = 0;
						SR.sprite = left [animeCounter];
						break;
				case "Jump":
						if (animeCounter >= jump.Length)
								animeCounter = 0;
						SR.sprite = jump [animeCounter];
						break;
				default:
						break;
				}
				animeCounter++;	
		}
		
		void Init ()
		{
				//画像取得
				int stage = 0;
				// "Stage3" gives 3; if parsing fails, stage stays 0 and Player_0 sprites load.
				int.TryParse (DataManager.Instance.StageKey.Replace ("Stage", string.Empty), out stage);
				print ("Stage:" + stage);
	
				//位置初期化
				v = new Vector2 (VelriNex.Global.BaseTopLeftX + GetComponent<CommonSetting>().x / VelriNex.Global.PixelToUnits, 
			                     VelriNex.Global.BaseTopLeftY - GetComponent<CommonSetting>().y / VelriNex.Global.PixelToUnits);
		
				// Frames load from Resources under GameScene/Player_<stage>/.
				left [0] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/left0");
				left [1] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/left1");
				left [2] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/left2");
				left [3] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/left3");
				left [4] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/left4");
				left [5] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/left5");
		
				right [0] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/right0");
				right [1] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/right1");
				right [2] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/right2");
				right [3] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/right3");
				right [4] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/right4");
				right [5] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/right5");
		
				jump [0] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/jump0");
				jump [1] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/jump1");
				jump [2] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/jump2");
				jump [3] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/jump3");
				jump [4] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/jump4");
				
				normal [0] = Resources.Load<Sprite> ("GameScene/Player_" + stage + "/normal");
				
				// Set last so Update never draws from unfilled sprite arrays.
				isUpdate = true;
		}

		void OnTriggerEnter2D (Collider2D col)
		{
				enterName = col.gameObject.name;
				// Touching an edge trigger moves the player to the opposite side, 470 or 10 pixels
				// from the left edge, keeping y and z.
				if (enterName == "trigger_left") {
						gameObject.transform.position = new Vector3 (VelriNex.Global.BaseTopLeftX + 470 / VelriNex.Global.PixelToUnits, transform.position.y, transform.position.z);
				} else if (enterName == "trigger_right") {
						gameObject.transform.position = new Vector3 (VelriNex.Global.BaseTopLeftX + 10 / VelriNex.Global.PixelToUnits, transform.position.y, transform.position.z);	
				}

		}

		void OnTriggerExit2D (Collider2D col)
		{
				exitName = col.gameObject.name;

		}
	
		//left direction -1 right direction 1
		public void OnMove (float direction)
		{
				// Airborne, speed grows by direction*speed*deltaTime per call and is skipped once
				// already past DM.speed that way. On the ground, velocity is set outright.
				if (jumpCount > 0) {
						Vector2 val = new Vector2 (direction * DM.speed * Time.deltaTime, 0f);
						if (direction > 0) {
								if (rb2d.velocity.x > direction * DM.speed)
										return;			
						}
						if (direction < 0) {
								if (rb2d.velocity.x < direction * DM.speed)
										return;			
						}
						rigidbody2D.velocity += val;
				} else {
						// With both buttons held, horizontal motion stops only if column 3 of the
						// stage's table row is non-zero; either way, no move is applied.
						if(PM.isTouchingLeft && PM.isTouchingRight){
								if(int.Parse(DM.TableStageAt(DM.StageKey)[3]) != 0){
										rb2d.velocity = new Vector2 (0f, rb2d.velocity.y);
								}
								return;				
						}
						
						rb2d.velocity = new Vector2 (direction * DM.speed, rigidbody2D.velocity.y);
				}
		}

		public void OnStopMove ()
		{
		}
	
		public void OnJump (float force)
		{
				// Presses count even while dead or cleared, using up jumps until the next floor
				// contact.
				jumpCount ++;
				if (jumpCount > MAX_JUMPCOUNT)
						return;
				if(SM.isDead) return;
				if(SM.isClear) return;

				rb2d.AddForce (Vector2.up * force);
				if (jumpCount == 0) {
						anim = string.Empty;
				} else {
						anim = "Jump";
				}
		}

		void OnCollisionEnter2D (Collision2D col)
		{
				if (col.gameObject.name == "floar") {
						// Only an object named "floar" counts as ground; it restores both jumps
						// and the idle animation.
						jumpCount = 0;
			
						if(SM.isDead) return;
						if(SM.isClear) return;

						if (jumpCount == 0) {
								anim = string.Empty;
						} else {
								anim = "Jump";
						}
				}
		}



}
