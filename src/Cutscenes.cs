/*
 * Finds the active part of a cutscene from elapsed time. The parts play back to back, so each part
 * ends at the running sum of the durations up to and including it.
 */
using UnityEngine;

public static class Cutscenes {
	public static CutscenePart GetCurrentPart(float startTime, float currentTime, CutscenePart[] parts, out float state, out bool finished) {
		finished = false;
		var tPassed = currentTime - startTime;
		float tTotal = 0f;
		for (int i = 0; i < parts.Length; i++) {
			tTotal += parts [i].Duration;
			// With durations [2, 3] and 3.5 s elapsed, the first part ends at 2, which is too
			// early, and the second ends at 5. The second part started at 2, so its state is 0.5.
			// Exactly 2 s elapsed returns the first part with state 1.
			if (tPassed <= tTotal) {
				var currPart = parts [i];
				var tPartStart = tTotal - currPart.Duration;
				state = Mathf.InverseLerp (tPartStart, tTotal, tPassed);
				return currPart;
			}
		}

		// More time than the sum of all durations, or an empty array, gives null with finished set
		// to true.
		state = 0f;
		finished = true;

		return null;
    }
}

public class CutscenePart {
	public int Tag {
		get;
		private set;
	}
    public float Duration;

    public CutscenePart(int tag, float duration) {
		this.Tag = tag;
		this.Duration = duration;
	}

	public override string ToString() {
		return Tag.ToString();
    }
}
