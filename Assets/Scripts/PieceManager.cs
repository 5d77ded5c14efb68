/*
 * Drives a fragment. Start launches it at a fixed speed in a random direction, and Update keeps it
 * inside the play area by reflecting it off the edges, in Stage7 only. Touching the player ends
 * the round unless it has already ended. Stop zeroes its velocity and pins it in place, and Update
 * honours the same two freeze flags as blocks.
 */
using System;
using UnityEngine;

public class PieceManager : MonoBehaviour {
    DataManager DM;
    StageManager SM;
    public bool isAutoAddBoxCollision;
    Vector2 playerPos;

    bool isStop;
    Vector3 lastPos;

    float fixX = 10;
    float fixY = 10;

    void Start () {
        if (isAutoAddBoxCollision) {
            if (gameObject.GetComponent<BoxCollider2D>() != null) {
                Destroy(gameObject.GetComponent<BoxCollider2D>());
            }

            gameObject.AddComponent<BoxCollider2D>();
        }

        SM = StageManager.Instance;
        DM = DataManager.Instance;

        playerPos = SM.nowPlayer.transform.position;

        var rad = UnityEngine.Random.Range(0,180);
        // Cos and sin of one angle give a vector of length 1, so the launch speed is 4.5 units per
        // second whatever rad is.
        gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(4.5f * Mathf.Cos(rad), 4.5f * Mathf.Sin(rad));

     }

    void Update() {

        // ストップ
        if (isStop) {
            transform.position = lastPos;
            return;
        }
        if (StopButtonManager.Instance.isStop) {
            return;
        }

        if (DM.StageKey == "Stage7") {
            // Bounds sit 10 px in from the top and sides and 20 px above SM.floarY; adding -2 × a
            // velocity component reverses it, as in the block bounce.
            if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) > SM.floarY - 2f * fixY) {
                float vy = gameObject.GetComponent<Rigidbody2D>().velocity.y;
                float tx = transform.position.x;
                transform.position = new Vector2(tx, VelriNex.Global.BaseTopLeftY - (SM.floarY - 2f * fixY) / VelriNex.Global.PixelToUnits);
                gameObject.GetComponent<Rigidbody2D>().velocity += new Vector2(0, -2f * vy);
            }
            if (VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y) < fixY) {
				Debug.Log(VelriNex.Global.PixelToUnits * (VelriNex.Global.BaseTopLeftY - transform.position.y));
                float vy = gameObject.GetComponent<Rigidbody2D>().velocity.y;
                float tx = transform.position.x;
                // fixX and fixY are both 10, so this top clamp lands 10 px down either way.
                transform.position = new Vector2(tx, VelriNex.Global.BaseTopLeftY - fixX / VelriNex.Global.PixelToUnits);
                gameObject.GetComponent<Rigidbody2D>().velocity += new Vector2(0, -2f * vy);
            }
            if (VelriNex.Global.PixelToUnits * (transform.position.x - VelriNex.Global.BaseTopLeftX) > VelriNex.Global.BaseScreenWidth - fixX) {
                float vx = gameObject.GetComponent<Rigidbody2D>().velocity.x;
                float ty = transform.position.y;
                transform.position = new Vector2(VelriNex.Global.BaseTopLeftX + (VelriNex.Global.BaseScreenWidth - fixX) / VelriNex.Global.PixelToUnits, ty);
                gameObject.GetComponent<Rigidbody2D>().velocity += new Vector2(-2f * vx, 0);
            }
            if (VelriNex.Global.PixelToUnits * (transform.position.x - VelriNex.Global.BaseTopLeftX) < fixX) {
                float vx = gameObject.GetComponent<Rigidbody2D>().velocity.x;
                float ty = transform.position.y;
                transform.position = new Vector2(VelriNex.Global.BaseTopLeftX  + fixX / VelriNex.Global.PixelToUnits, ty);
                gameObject.GetComponent<Rigidbody2D>().velocity += new Vector2(-2f * vx, 0);
            }
        } 
    }

    void OnCollisionEnter2D(Collision2D col) {

        if (col.gameObject.name == "player") {
            if (SM.isDead) {
                return;
            }
            SM.OnDead();
        }
    }

    void Stop() {
        // Used without a null check, so a fragment needs a Rigidbody2D here as in Start.
        var body2d = gameObject.GetComponent<Rigidbody2D>();
        body2d.velocity = Vector3.zero;
        lastPos = transform.position;
        isStop = true;
    }
}
