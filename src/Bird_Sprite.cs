/*
 * Updates the bird's sprite from Bird's events: it swaps the image while the bird screams, flashes
 * its colour when it cries, and fades its alpha with distance from the princess. Both the Crying
 * coroutine and LateUpdate write r.color. The coroutine sets red, green and blue, and LateUpdate
 * then rewrites only the alpha on every frame.
 */
using System.Collections;
using UnityEngine;


public class Bird_Sprite : MonoBehaviour {
	private SpriteRenderer r;

	public Sprite Normal;
	public Sprite Screaming;

	void Awake() {
		r = GetComponent<SpriteRenderer> ();
	}

	void Start() {
		Bird.Instance.OnScream += () => r.sprite = Screaming;
		Bird.Instance.OnScreamEnd += () => r.sprite = Normal;

		Bird.Instance.OnCry += () => StartCoroutine (Crying());

		Gameplay.RegisterForDrawingOrder(r, () => Bird.Instance.transform.position.y);
    }

	/// <summary>
	/// The timer starts at -1, so the colour stays dark red (red 0.5, green and blue 0) for the
	/// first second. It then grows redder until t passes 0.5, when green and blue jump to 1. When t
	/// reaches 1 the colour ends as plain white.
	/// </summary>
	IEnumerator Crying() {
		var hurtTimer = -1f;
		while (true) {
            hurtTimer += Time.deltaTime;
			var t = Mathf.InverseLerp (0f, Princess.Instance.Inputs.HurtBumpTime, hurtTimer);
            r.color = new Color(
				0.5f + t,
				t > 0.5f ? 1 : 0,
				t > 0.5f ? 1 : 0,
				1f
            );
            if (t != 1f) {
                yield return new WaitForEndOfFrame();
            } else {
                break;
            }
        }
		r.color = new Color(1f, 1f, 1f, 1f);
    }

	// Make the bird rarely visible to the player
	void LateUpdate() {
		var dist = (Bird.Instance.transform.position - Princess.Instance.transform.position).magnitude;
		var minDistance = 8f;
		var maxDistance = 15f;
		// Fully opaque within 8 units, fading to transparent at 15 units. For example, at 11.5
		// units InverseLerp(15, 8, 11.5) gives 0.5.
		var birdOpacity = dist < minDistance ? 1f : Mathf.InverseLerp(maxDistance, minDistance, dist);
		r.color = new Color(
				r.color.r,
				r.color.g,
				r.color.b,
				birdOpacity
            );
	}
}
