using UnityEngine;
using DefaultNamespace;
using Model;
using UnibusEvent;

namespace Dig
{
	///<summary>
	/// Each DigPile is formed when all cubes in a DigCubeGroup have been destroyed.
	///</summary>
	public class DigPile : MonoBehaviour {

		#region Attributes

		[SerializeField] AnimationCurve yAnim;              // height curve of the pile while it drops to the target location, scaled by yPeak.
		[SerializeField] AnimationCurve scaleAnim;          // scale curve of the pile while it drops to the target location.
		[SerializeField] float placeTimeMin;                // time at which we are in xz target position.
		[SerializeField] float placeTimeMax;
		[SerializeField] float yPeakMin;                    // "bouncing" height peak
		[SerializeField] float yPeakMax;

		[SerializeField] Transform model;                   // The pile model.

		[SerializeField] Animator animator;                 // animator for idle animation, once the pile is in place.

		const float minSize = 1f;                           // Normal cube.
		const float maxSize = 2.3f;                         // Largest pile scale.
		const float maxSizeAt = 200f;                       // Cube count at which the pile reaches its largest scale.

		public int cubeCount;                               // cubes left in this pile.
		public int totalCubeCount;                          // cube count the pile was formed with.

		BoxCollider collider;
		/// <summary>
		/// Set once the pile has been formed from a destroyed cube group.
		/// </summary>
		bool isGroupDestroyed;

		// Destroy particle effects.
		ParticleSystem particleSystem;

		// Drop values to be calculated in ctor.
		bool isPlacing;
		float placingStartTime;
		float placingTime;
		float yPeak;
		Vector3 targetPos;
		Vector3 startPos;

		#endregion

		#region MonoBehaviour
		void Awake(){
			collider = model.GetComponent<BoxCollider>();
			particleSystem = GetComponent<ParticleSystem>();
			animator.enabled = false;
		}
		#endregion

		#region API

		/// <summary>
		/// Called at ctor. Sets initial state for this instance with proper data. Should also handle effects.
		/// </summary>
		public void initialize(Vector3 targetPos, int groupCubeCount){
			// totalCubeCount keeps the starting count, while cubeCount falls as cars collect.
			totalCubeCount = this.cubeCount = groupCubeCount;
			this.targetPos = targetPos;
			startPos = transform.position;
			isGroupDestroyed = true;
			// Each pile dispatches this, so a group that spawns three piles raises it three times.
			Unibus.Dispatch(new DigCubeGroupDestroyed());

			DigCamera.getInstance().addTarget(transform, false);
			invalidate();
			place();
		}

		/// <summary>
		/// Convenience method to find the horizontal size of this instance.
		/// </summary>
		public float getCurrentCubeSize(){
			return model.transform.localScale.x; // x, y or z, all same value.
		}

		/// <summary>
		/// Called by a DigCar. Removes up to 'count' cubes from the pile and returns how many were taken.
		/// </summary>
		public int decrementBy(int count){
			int copy = cubeCount;

			if (cubeCount > 0) {
				particleSystem.Play();
				Vibrator.shortFeedback ();
			}

			// A request larger than the pile still returns count unless the pile empties.
			cubeCount -= count;
			if (cubeCount < 0) cubeCount = 0; 

			invalidate();

			if (cubeCount == 0) {
				// Destroying the pile makes cars that reference it see Unity null and pick a new
				// target.
				Destroy (gameObject);
				Unibus.Dispatch(new EntirePileCollected());
				return copy;
			} else {
				return count;
			}

		}
		#endregion

		void Update(){
			if (!isPlacing) return;
			// The last frame snaps nothing; the pile stays where the final interpolated frame left
			// it.
			if (Time.time - placingStartTime > placingTime) {
				finishPlacing();
			} else {
				float k = (Time.time - placingStartTime) / placingTime;
				// xz moves linearly from start to target; its height comes from the curve only.
				Vector3 xz = k * (targetPos - startPos) + startPos;
				xz.y = yAnim.Evaluate(k) * yPeak;
				transform.position = xz;

				float scale = scaleAnim.Evaluate(k);
				transform.localScale = scale * Vector3.one;
			}
		}

		void invalidate(){
			setCubeSize();
		}

		/// <summary>
		/// Set the model size from the cube count of the pile, as well as its collider's size.
		/// </summary>
		void setCubeSize(){
			float size;
			if (cubeCount == 0) {
				size = 0f;
			} else {
				// Linear from 1 at one cube up to 2.3 at 200 or more, e.g. 100 cubes gives 1.65.
				size = Mathf.Clamp (cubeCount, 0f, maxSizeAt) / maxSizeAt * (maxSize - minSize) + minSize;
			}
			model.localScale = Vector3.one * size;
			// Raised by half its size so the base of the model rests at the pile's origin.
			model.localPosition = new Vector3(0f, size / 2, 0f);
			// collider keeps a fixed size.
			collider.size = Vector3.one * 3;
		}

		void place(){
			isPlacing = true;
			placingStartTime = Time.time;
			placingTime = UnityEngine.Random.Range(placeTimeMin, placeTimeMax);
			yPeak = UnityEngine.Random.Range(yPeakMin, yPeakMax);
		}

		void finishPlacing(){
			isPlacing = false;
			animator.enabled = true;
		}
	}
}
