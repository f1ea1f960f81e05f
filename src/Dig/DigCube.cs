using UnityEngine;
using System.Collections;
using DefaultNamespace;
using UnibusEvent;

namespace Dig{
	///<summary>
	/// Diggable cube, one of the destructible pieces that make the cube group.
	///</summary>
	public class DigCube : MonoBehaviour {
		[SerializeField] Texture2D boxTexture;

		public DigCubeGroup digCubeGroup;

		Color color;
		Renderer rend;
		BoxCollider boxCollider;
		bool isDestroyed;
		bool isBox;
		ParticleSystem particleSystem;

		#region API

		/// <summary>
		/// To be called in Ctor. Sets initial state for this instance with its proper model info.
		/// </summary>
		public void initialize(Color color, DigCubeGroup digCubeGroup, bool isBox=false){
			
			this.digCubeGroup = digCubeGroup;
			this.color = color;
			this.isBox = isBox;
			rend = GetComponent<Renderer>();
			// The collider is added here, so initialize must run only once per cube.
			boxCollider = gameObject.AddComponent<BoxCollider>();
			particleSystem = GetComponent<ParticleSystem>();

			if (isBox) {
				rend.material.color = Color.white;
				rend.material.mainTexture = boxTexture;
			} else {
				rend.material.color = color;
				rend.material.mainTexture = null;
			}

			gameObject.tag = "DigCube";
		}
		/// <summary>
		/// Destroy this cube. Triggers effects & callbacks.
		/// </summary>
		public void destroy(){
			// Detaching first drops the cube from the group container's child count, so
			// hasAnyCubesLeft and destroyRandomDigCubes stop seeing it right away.
			transform.parent = null;
			// A second call does nothing but detach, so CubeDestroyed is dispatched at most once
			// per cube.
			if (isDestroyed) return;
			// Trigger destroy particle in the cube's colour and hide the cube.
			ParticleSystem.MainModule main = particleSystem.main;
			main.startColor = color;

			if (isBox) {
				main.startColor = Color.magenta;
				ui.UiManager.getInstance ().showNewGiftPopup ();
			}

			particleSystem.Play();
			rend.enabled = false;
			boxCollider.enabled = false;
			isDestroyed = true;
			Unibus.Dispatch(new CubeDestroyed(this));
			Vibrator.shortFeedback ();

			// Handle callbacks.
			StartCoroutine(destroyDelayed());
		}

		/// <summary>
		/// Destroys cubes in group to fit attack 'count'.
		/// </summary>
		public void destroyCubesInSameGroup(int count){
			digCubeGroup.destroyRandomDigCubes(count);
		}

		#endregion

		IEnumerator destroyDelayed(){
			// The delay lets the particle effect play before the object goes.
			yield return new WaitForSeconds(0.5f);
			Destroy(gameObject);
			if (isBox) {
				Unibus.Dispatch (new BoxCollected ());
			}
		}
	}
}
