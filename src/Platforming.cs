/*
 * Small helpers for 2D movement. Probe casts up to three lines and returns the first collider hit,
 * or null. Move turns one frame of axis input into a new velocity, with acceleration, a speed cap
 * and deceleration. DoUpdateDirection mirrors a transform so it faces along its velocity.
 */
using System;
using AssemblyCSharp;
using UnityEngine;


public static class Platforming {
	public static Transform Probe(Vector3 probePoint1, Vector3 probePoint2, Vector3 probeIndent, int? layerMask) {
		var lineStart = Vector3.zero;
		var lineEnd = Vector3.zero;

		Transform collidedObject = null;

		// The lines are cast in order: from point 1 along the indent, from point 2 along the
		// indent, then across between the two indented points. The loop stops at the first hit.
		for (int i = 0; i < 3; i++) {
			if (i == 0) {
				lineStart = probePoint1;
				lineEnd = probePoint1 + probeIndent;
			} else if (i == 1) {
				lineStart = probePoint2;
				lineEnd = probePoint2 + probeIndent;
			} else if (i == 2) {
				lineStart = probePoint1 + probeIndent;
				lineEnd = probePoint2 + probeIndent;
			}

			if (layerMask.HasValue) {
				// Linecast returns a RaycastHit2D, whose transform is null when nothing is hit;
				// that null lets the loop try the next line.
				collidedObject = Physics2D.Linecast (lineStart, lineEnd, layerMask.Value).transform;
			} else {
				collidedObject = Physics2D.Linecast (lineStart, lineEnd).transform;
			}
			
			if (collidedObject != null) {
				break;
			}
		}

		return collidedObject;
	}

	/// <summary>
	/// For example, with acceleration 2 and input 1, a velocity of 3 becomes 5 while below a vMax
	/// of 10. A velocity of 9 gives 11, which is not below 10, so the result is set to 10. With no
	/// input, a velocity of 3 and deceleration 5 gives -2; the sign changes, so the result is 0.
	/// </summary>
	public static float Move(float inputAxis, float vCurrent, float vMax, float acceleration, float deceleration) {
		var addX = acceleration * inputAxis;
		if (Mathf.Abs (vCurrent + addX) < vMax && inputAxis != 0f) {
			return vCurrent + addX;
		} else if (inputAxis == 0f && vCurrent != 0f) {
			var signedX = Mathf.Sign (vCurrent);
			var currentFinalX = vCurrent - signedX * deceleration;
			var nSign = Mathf.Sign(currentFinalX);
			if (nSign != signedX) {
				return 0f;
			} else {
				return currentFinalX;
			}
		} else {
			// Reached when the input is nonzero but the speed would reach vMax. The result is vMax
			// scaled by the input, so an input of 0.5 caps the speed at half of vMax.
			return vMax * inputAxis;
		}
    }

    public static void DoUpdateDirection(float vX, Transform target) {
        // A zero velocity leaves the current facing unchanged.
        if (vX != 0f) {
			if (Math.Sign (target.localScale.x) != Math.Sign (vX)) {
				target.localScale = new Vector3 (target.localScale.x * -1f, target.localScale.y, target.localScale.z);
			}
		}
	}
}
