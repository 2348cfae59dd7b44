/*
 * Moves a named object linearly from a start to a final local position over a duration. An owner
 * drives it by calling Update with each frame's delta. Once the elapsed time reaches the duration,
 * the next call fires the callback and marks the tween ended.
 */
using UnityEngine;

namespace Assets.Scripts
{
	public class Positiontween :Tween {
		private GameObject objtoModify;
		private Vector3 posToModify;
		private Vector3 startPosition;
		private Vector3 targetPosition;
		private Callback callback;

		public Positiontween (string objName, Vector3 startPosition, Vector3 finalPosition, float duration, Tween.Callback callBackFunction)
		{
			objtoModify = GameObject.Find (objName);
			// The object snaps to the start at construction, so it never shows its old position
			// before the first Update.
			objtoModify.transform.localPosition = startPosition;
			this.start = 0;
			this.end = duration;
			this.posToModify = startPosition;
			this.startPosition = startPosition;
			this.targetPosition = finalPosition;
			this.ended = false;
			this.callback = callBackFunction;
		}

		public override void Update (float delta)
		{
			if (!this.ended) {
				if (this.start < this.end) {
					start += delta;
					// With duration 1 and 0.5 elapsed, t = 0.5, which is halfway. Lerp clamps t at
					// 1, so overshooting by the last delta still lands on the target.
					objtoModify.GetComponent<RectTransform> ().localPosition = Vector3.Lerp (this.startPosition, this.targetPosition, this.start / this.end);
					
				} else {
					// This runs exactly once, one call after the end is reached, because ended is
					// set straight after.
					this.callback ();
					this.ended = true;
				}
			}
		}
	}
}
