/*
 * Moves a falling hazard block each frame in a way chosen by the current stage key and the block's
 * type, and ends the round when it touches the player. Start turns the pixel spawn point into
 * world units and caches the singletons the rest of the class reads. Update then checks the two
 * freeze flags, dispatches to one MoveStage method, and fades the block once a floor hit has set
 * isLanded. Stop, called from outside, pins the block. Stages 6 and 7 break blocks up through
 * OnPiece, which also destroys the block unless its type is 10A.
 */
using System;
using UnityEngine;

public class BlockManager : MonoBehaviour {
    DataManager DM;
    StageManager SM;
    /// <summary>
    /// Spawn point in pixels, measured from the top left with y growing downward; Start converts it
    /// once, so changing x or y later does not move the block.
    /// </summary>
    public float x;
    public float y;
    public float z;
    /// <summary>
    /// Velocity in world units per second, added to the position each frame by most stages; stage 5
    /// uses vy for both its fall and its sideways slide.
    /// </summary>
    public float vx;
    public float vy;
    /// <summary>
    /// ax is read for its sign in stages 5 and 9 and as the hop height in stage 8; ay is the stage
    /// 3 acceleration.
    /// </summary>
    public float ax;
    public float ay;
    public bool isAutoAddBoxCollision;
    Vector2 v;
    public string blockType;

    /// <summary>
    /// Set by the first floor contact; from then on Update fades the block out.
    /// </summary>
    bool isLanded;

    /// <summary>
    /// isStop and lastPos are written together by Stop; Update then holds the block at lastPos.
    /// </summary>
    bool isStop;
    Vector3 lastPos;

    float oldPixelX;
    float oldX;
    float oldY;

    /// <summary>
    /// State of the stage 9 chase, from 0 to 4; Start resets it to 0.
    /// </summary>
    public int pattern;
    /// <summary>
    /// Prefab cloned when an 8A block hits the player.
    /// </summary>
    public GameObject Explosion;
    /// <summary>
    /// Prefab cloned by OnPiece for each fragment.
    /// </summary>
    public GameObject Piece;

    public Vector2 originPos = new Vector2(240, 360);
    public float radius = 250f;
    float smallTime;
    /// <summary>
    /// Subtracted from the material color each frame after landing; its r, g and b are 0, so only
    /// the alpha falls, by 0.5 per frame.
    /// </summary>
    Color alpha = new Color(0f, 0f, 0f, 0.5f);

    bool isShoken;
    float smallTimer = 1f;

    public float angle;
    public float fixRadian;
    /// <summary>
    /// Set in Start, since Unity does not allow Random.Range in a field initializer. Each block
    /// gets its own rate in the range 1 to 2.
    /// </summary>
    float angularVelocity;

    float timer;

    void Start() {
        angularVelocity = UnityEngine.Random.Range(1f, 2f);
        // Removing and re-adding the BoxCollider2D makes Unity size the new one to the current
        // sprite bounds. Destroy is deferred to the end of the frame, so both colliders exist
        // briefly.
        if (isAutoAddBoxCollision) {
            if (gameObject.GetComponent<BoxCollider2D>() != null) {
                Destroy(gameObject.GetComponent<BoxCollider2D>());
            }

            gameObject.AddComponent<BoxCollider2D>();
        }

        // Pixel to world: x is added to the left edge and y subtracted from the top edge. With a
        // PixelToUnits of 100, x = 240 lands 2.4 units right of BaseTopLeftX.
        v = new Vector2(VelriNex.Global.BaseTopLeftX + x / VelriNex.Global.PixelToUnits,
            VelriNex.Global.BaseTopLeftY- y / VelriNex.Global.PixelToUnits);
        transform.position = new Vector3(v.x, v.y, z);

        // Every MoveStage method and the collision handler read these, so none of them may run
        // before Start.
        DM = DataManager.Instance;
        SM = StageManager.Instance;

        // A global physics setting, re-applied by each block, so blocks pass through one another.
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Block"), LayerMask.NameToLayer("Block"));

        // oldPixelX is the spawn x converted back to pixels. Stage 5 measures how far a block has
        // slid sideways against it.
        oldPixelX = VelriNex.Global.PixelToUnits * (transform.position.x - VelriNex.Global.BaseTopLeftX);
        // World spawn position; oldY is the base line that stage 8 hops rise from.
        oldX = transform.position.x;
        oldY = transform.position.y;
		// Overrides any inspector value so the stage 9 chase always starts at state 0.
		pattern = 0;

    }

    void Update() {

        // ストップ
        if (isStop) {
            // Writing the position every frame keeps the block fixed even if a Rigidbody2D is
            // still acting on it.
            transform.position = lastPos;
            return;
        }
        // Returns before both movement and fading, so a paused block neither moves nor fades.
        if (StopButtonManager.Instance.isStop) {
            return;
        }

        // Stage11 is listed first, but dispatch goes by key, so order does not matter. An unknown
        // key leaves the block unmoved by script.
        switch (DM.StageKey) {
            case "Stage11":
                MoveStage11Block();
                break;
            case "Stage1":
                MoveStage1Block();
                break;
            case "Stage2":
                MoveStage2Block();
                break;
            case "Stage3":
                MoveStage3Block();
                break;
            case "Stage4":
                MoveStage4Block();
                break;
            case "Stage5":
                MoveStage5Block();
                break;
            case "Stage6":
                MoveStage6Block();
                break;
            case "Stage7":
                MoveStage7Block();
                break;
            case "Stage8":
                MoveStage8Block();
                break;
            case "Stage9":
                MoveStage9Block();
                break;
            case "Stage10":
                MoveStage10Block();
                break;

        }

        // Fading starts only after landing and runs after this frame's movement.
        if (!isLanded) {
            return;
        }

        // 消えていく
        if (GetComponent<Renderer>().material.color.a >= 0f) {
            GetComponent<Renderer>().material.color -= alpha;
        } else {
            Destroy(gameObject);
        }

    }

    /// <summary>
    /// Invoked by name through SendMessage, when StageManager stops every block at the end of a
    /// round.
    /// </summary>
    void Stop() {

        // The null check lets blocks without a Rigidbody2D be stopped too; zeroing the velocity
        // halts a physics-driven block.
        if (gameObject.GetComponent<Rigidbody2D>() != null) {
            var body2d = gameObject.GetComponent<Rigidbody2D>();
            body2d.velocity = Vector3.zero;
        }
        lastPos = transform.position;
        isStop = true;
    }

    void OnCollisionEnter2D(Collision2D col) {

        // Colliders are matched by GameObject name. A floor hit picks sound 4 for 6A, 6 for 8A and
        // 2 for any other type, then starts the fade.
        if (col.gameObject.name == "floar") {
            if(blockType == "6A"){
                 SoundManager.Instance.PlaySE(4);
            }else if(blockType == "8A"){
                 SoundManager.Instance.PlaySE(6);
            }else{
                 SoundManager.Instance.PlaySE(2);
            }
            isLanded = true;
        }

        if (col.gameObject.name == "player") {
            // While SM.isDead is true a touch does nothing, so a block still touching a dead
            // player makes no second OnDead call.
            if (SM.isDead) {
                return;
            }

            if (blockType == "8A") {
                // The explosion sits 0.5 units below the block at z -5 and takes the block's
                // parent rather than the block itself.
                var explosion = Instantiate(Explosion, new Vector3(transform.position.x, transform.position.y - 0.5f, -5f), transform.rotation) as GameObject;
                explosion.transform.parent = transform.parent;
                explosion.name = "explosion";
                explosion.SetActive(true);
                 SoundManager.Instance.PlaySE(6);
            }

            // Reached for every block type, not only 8A.
            SM.OnDead();

        }
    }

    void OnCollisionStay2D(Collision2D col) {
    }

    void OnTriggerEnter2D(Collider2D col) {
    }

    void MoveStage11Block() {
        // Only 11A, 11B and 11C fall, straight down at DM.blockSpeed units per second; vx and vy
        // are ignored.
        if (blockType == "11A" ||
            blockType == "11B" ||
            blockType == "11C" ) {
            transform.position += new Vector3(0, -DM.blockSpeed * Time.deltaTime, 0);
        }
    }

    void MoveStage1Block() {
        // Straight-line motion at (vx, vy) units per second; stages 4 and 10 take the same step.
        transform.position += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, 0);
    }

    void MoveStage2Block() {
        float xMargin = 32f;
        float yMargin = 32f;
        // Only 2A and 2B bounce, using their Rigidbody2D velocity. Positions are turned back into
        // pixels for the tests: the top and side walls sit 32 px in, the bottom 64 px above
        // SM.floarY.
        if (blockType == "2A" || blockType == "2B") {
            if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) > SM.floarY - 2f * yMargin) {
                // This local vy shadows the field and holds the body's velocity. Adding -2 × vy
                // reverses it: -3 becomes -3 + 6 = 3. Snapping to the wall line first keeps the
                // block from staying past it and flipping back next frame.
                float vy = gameObject.GetComponent<Rigidbody2D>().velocity.y;
                float tx = transform.position.x;
                transform.position = new Vector2(tx, VelriNex.Global.BaseTopLeftY - (SM.floarY - 2f * yMargin) / VelriNex.Global.PixelToUnits);
                gameObject.GetComponent<Rigidbody2D>().velocity += new Vector2(0, -2f * vy);
                SoundManager.Instance.PlaySE(2);
            }
            if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) < yMargin) {
                float vy = gameObject.GetComponent<Rigidbody2D>().velocity.y;
                float tx = transform.position.x;
                // This uses xMargin for the top clamp. It equals yMargin at 32, so the result is
                // the same.
                transform.position = new Vector2(tx,  VelriNex.Global.BaseTopLeftY - xMargin / VelriNex.Global.PixelToUnits);
                gameObject.GetComponent<Rigidbody2D>().velocity += new Vector2(0, -2f * vy);
                SoundManager.Instance.PlaySE(2);
            }
            // The same reflection on x: past BaseScreenWidth - 32 px on the right, under 32 px on
            // the left.
            if (VelriNex.Global.PixelToUnits * (transform.position.x - VelriNex.Global.BaseTopLeftX) > VelriNex.Global.BaseScreenWidth - xMargin) {
                float vx = gameObject.GetComponent<Rigidbody2D>().velocity.x;
                float ty = transform.position.y;
                transform.position = new Vector2(VelriNex.Global.BaseTopLeftX + (VelriNex.Global.BaseScreenWidth - xMargin) / VelriNex.Global.PixelToUnits, ty);
                gameObject.GetComponent<Rigidbody2D>().velocity += new Vector2(-2f * vx, 0);
                SoundManager.Instance.PlaySE(2);
            }
            if (VelriNex.Global.PixelToUnits * (transform.position.x - VelriNex.Global.BaseTopLeftX) < xMargin) {
                float vx = gameObject.GetComponent<Rigidbody2D>().velocity.x;
                float ty = transform.position.y;
                transform.position = new Vector2(VelriNex.Global.BaseTopLeftX + xMargin / VelriNex.Global.PixelToUnits, ty);
                gameObject.GetComponent<Rigidbody2D>().velocity += new Vector2(-2f * vx, 0);
                SoundManager.Instance.PlaySE(2);
            }
        }
    }
    void MoveStage2Block_BK() {

        float slideDepth = 400f;
        float slideWidth = 80f;

        if (blockType == "2A") {
            if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) < slideDepth) {
                transform.position += new Vector3(0, -DM.blockSpeed * Time.deltaTime, 0);
            } else if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) > slideDepth) {
                if (oldPixelX - VelriNex.Global.PixelToUnits * (transform.position.x - VelriNex.Global.BaseTopLeftX) < slideWidth) {
                    transform.position += new Vector3(-DM.blockSpeed * Time.deltaTime, 0, 0);
                } else if (oldPixelX - VelriNex.Global.PixelToUnits * (transform.position.x - VelriNex.Global.BaseTopLeftX) > slideWidth) {
                    transform.position += new Vector3(0,-  DM.blockSpeed * Time.deltaTime, 0);
                }
            }
        }

        if (blockType == "2B") {
            if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) < slideDepth) {
                transform.position += new Vector3(0, -DM.blockSpeed * Time.deltaTime, 0);
            } else if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) > slideDepth) {
                if (oldPixelX - VelriNex.Global.PixelToUnits * (transform.position.x - VelriNex.Global.BaseTopLeftX) > -slideWidth) {
                    transform.position += new Vector3(DM.blockSpeed * Time.deltaTime, 0, 0);
                } else if (oldPixelX - VelriNex.Global.PixelToUnits * (transform.position.x - VelriNex.Global.BaseTopLeftX) < -slideWidth) {
                    transform.position += new Vector3(0,- DM.blockSpeed * Time.deltaTime, 0);
                }
            }
        }
    }

    void MoveStage3Block() {
        // ay is the change per frame at the target frame rate, scaled by deltaTime so the
        // acceleration does not depend on frame rate.
        vy += ay * Application.targetFrameRate * Time.deltaTime;
        // Caps vy at -2, so the block always moves down at least 2 units per second; a block
        // starting at rest jumps to -2 on its first frame.
        if (vy > -2){
            vy = -2f;
        }
        transform.position += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, 0);
    }
    void MoveStage3Block_BK() {
        float xMargin = 20f;
        float yMargin = 20f;
        if (blockType == "3A") {
            if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) > SM.floarY - 2f * yMargin) {
                float vy = gameObject.GetComponent<Rigidbody2D>().velocity.y;
                float tx = transform.position.x;
                transform.position = new Vector2(tx, VelriNex.Global.BaseTopLeftY - (SM.floarY - 2f * yMargin) / VelriNex.Global.PixelToUnits);
                gameObject.GetComponent<Rigidbody2D>().velocity += new Vector2(0, -2f * vy);
                SoundManager.Instance.PlaySE(2);
            }
            if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) < yMargin) {
                float vy = gameObject.GetComponent<Rigidbody2D>().velocity.y;
                float tx = transform.position.x;
                transform.position = new Vector2(tx, VelriNex.Global.BaseTopLeftY - xMargin / VelriNex.Global.PixelToUnits);
                gameObject.GetComponent<Rigidbody2D>().velocity += new Vector2(0, -2f * vy);
                SoundManager.Instance.PlaySE(2);
            }
            if (VelriNex.Global.PixelToUnits * (transform.position.x - VelriNex.Global.BaseTopLeftX) > VelriNex.Global.BaseScreenWidth - xMargin) {
                float vx = gameObject.GetComponent<Rigidbody2D>().velocity.x;
                float ty = transform.position.y;
                transform.position = new Vector2(VelriNex.Global.BaseTopLeftX + (VelriNex.Global.BaseScreenWidth - xMargin) / VelriNex.Global.PixelToUnits, ty);
                gameObject.GetComponent<Rigidbody2D>().velocity += new Vector2(-2f * vx, 0);
                SoundManager.Instance.PlaySE(2);
            }
            if (VelriNex.Global.PixelToUnits * (transform.position.x - VelriNex.Global.BaseTopLeftX) < xMargin) {
                float vx = gameObject.GetComponent<Rigidbody2D>().velocity.x;
                float ty = transform.position.y;
                transform.position = new Vector2(VelriNex.Global.BaseTopLeftX + xMargin / VelriNex.Global.PixelToUnits, ty);
                gameObject.GetComponent<Rigidbody2D>().velocity += new Vector2(-2f * vx, 0);
                SoundManager.Instance.PlaySE(2);
            }
        }
    }

    void MoveStage4Block() {
        transform.position += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, 0);
    }

    /// <summary>
    /// Drops the block at vy until it is 360 px below the top, slides it 80 px sideways from its
    /// spawn, then drops it again. With vy negative, ax below 0 slides left and above 0 slides
    /// right; ax of 0 leaves the block unmoved. At exactly 360 px or exactly 80 px, neither branch
    /// runs and the block does not move.
    /// </summary>
    void MoveStage5Block() {

        float slideDepth = 360f;
        float slideWidth = 80f;

        if (ax < 0) {
            if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) < slideDepth) {
                transform.position += new Vector3(0, vy * Time.deltaTime, 0);
            } else if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) > slideDepth) {
                // oldPixelX minus the current pixel x is positive when the block is left of its
                // spawn. Under 80 px, it keeps sliding.
                if (oldPixelX - VelriNex.Global.PixelToUnits * (transform.position.x - VelriNex.Global.BaseTopLeftX) < slideWidth) {
                    // The horizontal step reuses vy, so slide speed equals fall speed. A block
                    // spawned at 240 px slides until it passes 160 px, then falls.
                    transform.position += new Vector3(vy * Time.deltaTime, 0, 0);
                } else if (oldPixelX - VelriNex.Global.PixelToUnits * (transform.position.x - VelriNex.Global.BaseTopLeftX) > slideWidth) {
                    transform.position += new Vector3(0, vy * Time.deltaTime, 0);
                }
            }
        }

        if (ax > 0) {
            if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) < slideDepth) {
                transform.position += new Vector3(0, vy * Time.deltaTime, 0);
            } else if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) > slideDepth) {
                if (oldPixelX - VelriNex.Global.PixelToUnits * (transform.position.x - VelriNex.Global.BaseTopLeftX) > -slideWidth) {
                    // -vy mirrors the slide to the right, and the test flips to a gap below -80
                    // px.
                    transform.position += new Vector3(-vy * Time.deltaTime, 0, 0);
                } else if (oldPixelX - VelriNex.Global.PixelToUnits * (transform.position.x - VelriNex.Global.BaseTopLeftX) < -slideWidth) {
                    transform.position += new Vector3(0, vy * Time.deltaTime, 0);
                }
            }
        }
    }

    void MoveStage6Block() {
        // A 6A block shatters into 6 pieces once it is deeper than a random 350 to 399 px
        // threshold, drawn afresh each frame; Random.Range with int bounds excludes the upper one.
        if (blockType == "6A" && smallTime == 0) {
            if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) > UnityEngine.Random.Range(350, 400)) {
                OnPiece(6);
                // OnPiece has already called Destroy, which takes effect after this frame's
                // updates, so the move below still runs once with vy 0.
                vy = 0f;
            }
        }
        transform.position += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, 0);
    }

    void MoveStage8Block() {

        if (StopButtonManager.Instance.isStop) {
            return;
        }

        if (blockType == "8A") {
            
            // While value is positive the block goes left at 4 units per second with y at oldY +
            // value; otherwise it waits at oldY. With vx 0 and angularVelocity 1, angle steps by
            // 0.25 a frame, so the first hop lasts about π/2 ÷ 0.25 ≈ 6 frames and each wait about
            // π ÷ 0.25 ≈ 13.
            var value =  ax * Mathf.Cos (angularVelocity * angle);
            // Counted per frame, not per second; a larger vx slows the hopping rhythm.
            angle += 1f / (vx+1) * 0.25f;
            if (value > 0) {
                transform.position += new Vector3(-4 * Time.deltaTime, 0f, 0F);
                transform.position = new Vector3(transform.position.x, oldY + value, transform.position.z);
            } else {
                transform.position = new Vector3(transform.position.x, oldY, transform.position.z);
            }
        }
    }

    void MoveStage7Block() {
        
        // Works as stage 6 does, but for 7A, with a 300 to 399 px threshold and 5 pieces.
        if (blockType == "7A" && smallTime == 0) {
            if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) > UnityEngine.Random.Range(300, 400)) {
                OnPiece(5);
                vy = 0f;
            }
        }
        transform.position += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, 0);
    }

    void MoveStage8Block_BK() {
        
        if (blockType == "8A") {
            vy += ay;
            transform.position += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, 0);
            if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) > 400f && !isShoken) {
                vy = 3f;
                ay =  -0.1f;
                isShoken = true;
            }
            if (isLanded) {
                var explosion = Instantiate(Explosion, new Vector3(transform.position.x, transform.position.y, -5f), transform.rotation) as GameObject;
                Destroy(gameObject);
                explosion.transform.parent = transform.parent;
                explosion.SetActive(true);
            }

        }
    }

    void MoveStage9Block() {
        
        // With ax above 0: drift at (vx, vy) until within 1 unit of the player in x; rise at 3
        // until more than 1 unit above them; drift flat until more than 1 unit away in x; drop at
        // 3 until within 0.5 in y; then drift for good. Otherwise the block moves in a straight
        // line.
        if (ax > 0) {
            // The checks run in the order 4, 0, 2, 1, 3, so a switch from 0 to 1 or from 2 to 3
            // also runs the new state's step in the same frame, and the block moves twice.
            if (pattern == 4) {
                transform.position += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, 0);
            }

            if (pattern == 0) {
                if (Mathf.Abs(transform.position.x - SM.nowPlayer.transform.position.x) < 1f) {
                    pattern = 1;
                    vy = 3f;
                    transform.position += new Vector3(0, vy * Time.deltaTime, 0);
                } else {
                    transform.position += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, 0);
                }

            }

            if (pattern == 2) {
                if (Mathf.Abs(transform.position.x - SM.nowPlayer.transform.position.x) > 1f) {
                    pattern = 3;
                    vy = -3f;
                    transform.position += new Vector3(0, vy * Time.deltaTime, 0);
                } else {
                    transform.position += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, 0);
                }
            }

            if (pattern == 1) {
                if (transform.position.y - SM.nowPlayer.transform.position.y > 1f) {
                    vy = 0f;
                    if (pattern == 1) {
                        pattern = 2;
                    }
                    transform.position += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, 0);
                } else {
                    transform.position += new Vector3(0, vy * Time.deltaTime, 0);
                }
            }

            if (pattern == 3) {
                if (Mathf.Abs(transform.position.y - SM.nowPlayer.transform.position.y) < 0.5f) {
                    vy = 0f;
                    if (pattern == 3) {
                        pattern = 4;
                    }

                    transform.position += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, 0);
                } else {
                    transform.position += new Vector3(0, vy * Time.deltaTime, 0);
                }
            }
            // Leaving the band from -1.5 to 3.5 in world y clamps the block, sets z to 0 and ends
            // the chase in state 4.
            if (transform.position.y < -1.5) {
                transform.position = new Vector3(transform.position.x, -1.5f, 0);
                pattern = 4;
            }
            if (transform.position.y > 3.5) {
                transform.position = new Vector3(transform.position.x, 3.5f, 0);
                pattern = 4;
            }

        }else{
            transform.position += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, 0);
        }
    }

    void MoveStage10Block() {
        transform.position += new Vector3(vx * Time.deltaTime, vy * Time.deltaTime, 0);
    }

    /// <summary>
    /// Spawns cnt copies of Piece at z minus 1, each with one of five sprites picked at random from
    /// Resources; for Stage6 and 6A a path is GameScene/Block/Stage6_6A/piece_3. The pieces take
    /// the block's parent, so they outlive it. One sound plays per call, not per piece, and with
    /// cnt 0 the sound and destroy still happen.
    /// </summary>
    void OnPiece(int cnt = 0) {
        for (int i = 0; i < cnt; i++) {
            var piece = Instantiate(Piece, new Vector3(transform.position.x, transform.position.y, transform.position.z - 1f), transform.rotation) as GameObject;
            var path = "GameScene/Block/" + DM.StageKey + "_" + blockType + "/piece_";
            var random = UnityEngine.Random.Range(0, 5);
            piece.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(path + random);

            piece.transform.parent = transform.parent;
            piece.name = "piece";

            piece.SetActive(true);
        }
        SoundManager.Instance.PlaySE(7);
        // A 10A block survives its own breakup.
        if(blockType != "10A"){
        	Destroy(gameObject);
        }
    }
}
