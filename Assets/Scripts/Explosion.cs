/*
 * Fades a spawned explosion by 0.05 alpha per frame and destroys it once alpha drops below 0,
 * about twenty frames from full alpha. A touch from the player ends the round unless it has
 * already ended.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {
    StageManager SM;
    public bool isAutoAddBoxCollision;
    Color alpha = new Color(0f, 0f, 0f, 0.05f);

    void Start () {
        if (isAutoAddBoxCollision) {
            if (gameObject.GetComponent<BoxCollider2D>() != null) {
                Destroy(gameObject.GetComponent<BoxCollider2D>());
            }

            gameObject.AddComponent<BoxCollider2D>();
        }

        SM = StageManager.Instance;
	}

	void Update () {
        if (GetComponent<Renderer>().material.color.a >= 0f) {
            GetComponent<Renderer>().material.color -= alpha;
        } else {
            Destroy(gameObject);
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

    /// <summary>
    /// Empty, so a Stop message leaves the explosion fading.
    /// </summary>
    void Stop() {
       
    }
}
