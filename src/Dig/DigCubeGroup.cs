using UnityEngine;
using System.Collections.Generic;
using DefaultNamespace;
using Model;
using UnibusEvent;

namespace Dig{
	///<summary>
	/// A group of DigCubes. Spawned as cubes that may be destroyed by cars, and thus form DigPiles.
	///</summary>
	public class DigCubeGroup : MonoBehaviour {
		
		float cubeSize;                 // size of each cube.
		LevelData.CubeGroup group;      // level info about this instance.
		GameObject cubePrefab;          // ref to cube prefab.
		GameObject digPilePrefab;       // ref to pile prefab, spawned once all cubes destroyed.
		GameObject digCubesContainer;   // parent object containing cubes.
		int cubeCountLeft;              // # of cubes not destroyed yet.

		// Piles spawned once all cubes of this group are destroyed.
		List<DigPile> digPiles;			

		#region MonoBehaviour
		
		void Awake()
		{
			digPiles = new List<DigPile>();
		}

		void Start(){
			DigCamera.getInstance().addTarget(transform, true);
		}

		void OnEnable()
		{
			Unibus.Subscribe<CubeDestroyed>(handleCubeDestroyed);
		}
		
		void OnDisable()
		{
			Unibus.Unsubscribe<CubeDestroyed>(handleCubeDestroyed);
		}
		#endregion

		#region API

		/// <summary>
		/// To be called at ctor. Sets initial state for this instance with proper data.
		/// </summary>
		public void initialize(LevelData.CubeGroup group, float cubeSize, GameObject cubePrefab, GameObject digPilePrefab){
			this.group = group;
			this.cubeSize = cubeSize;
			this.cubePrefab = cubePrefab;
			this.digPilePrefab = digPilePrefab;
			cubeCountLeft = group.getCubeCount();
			build();
		}

		/// <summary>
		/// Returns the horizontal size of this cube group, which is equal to the cube size times the group's radius.
		/// </summary>
		public float getHorizontalSize(){
			return group.radius * cubeSize;
		}

		/// <summary>
		/// Returns false if there are no cubes left. Once no cubes left, they will form piles which this instance will know. <see cref="hasAnyPilesLeft"/>
		/// </summary>
		public bool hasAnyCubesLeft(){
			return digCubesContainer != null && digCubesContainer.transform.childCount > 0;
		}
		/// <summary>
		/// Returns true if there are piles left for this instance.
		/// </summary>
		public bool hasAnyPilesLeft(){
			return digPiles.Count > 0;
		}

		public List<DigPile> getDigPiles(){
			return digPiles;
		}

		#endregion

		void handleCubeDestroyed(CubeDestroyed message){
			if (message.digCube.digCubeGroup != this) return;
			// Only CubeDestroyed events from this group's own cubes count down.
			cubeCountLeft--;

			// The exact match with 0 works because each cube dispatches CubeDestroyed only once.
			if (cubeCountLeft == 0) {
				Destroy (digCubesContainer);
				DigCamera.getInstance ().removeTarget (transform);
				spawnDigPiles ();
			}
		}

		public void destroyRandomDigCubes(int count){
			if (count == 0) return;
			if (digCubesContainer == null || digCubesContainer.transform.childCount == 0) {
				return; 
			}

			// Stops early when the container runs out, so a count above the remaining cubes is
			// fine.
			for (int i=count; i>0; i--) {
				if (digCubesContainer.transform.childCount == 0) return; 
				int index = UnityEngine.Random.Range(0, digCubesContainer.transform.childCount);
				DigCube cube = digCubesContainer.transform.GetChild (index).GetComponent<DigCube> ();
				cube.destroy ();
			}
		}

		/// <summary>
		/// Draws/Instantiates itself - parent containing group of cubes.
		/// </summary>
		void build(){
			digCubesContainer = new GameObject ();
			digCubesContainer.transform.position = transform.position;

			// getBoxChance is read as a percentage against 0–99.
			bool hasBox = UnityEngine.Random.Range (0, 100) < CarBuilder.getBoxChance ();
			// position of the box, if any
			int boxX = UnityEngine.Random.Range(-group.radius, group.radius);
			int boxH = UnityEngine.Random.Range(0, group.h);
			int boxY = UnityEngine.Random.Range(-group.radius, group.radius);

			// Each layer gets one random colour shared by all its cubes.
			for (int h=0; h<group.h; h++) {
				Color randomColor = new Color(UnityEngine.Random.Range(0f,1f), UnityEngine.Random.Range(0f,1f), UnityEngine.Random.Range(0f,1f));
				// A layer has (2·radius)² cubes, e.g. radius 3 gives 36.
				for (int x=-group.radius ; x<group.radius ; x++) {
					for (int y=-group.radius ; y<group.radius ; y++) {
						GameObject go = Instantiate (cubePrefab);
						go.transform.position = transform.position + new Vector3 (x * cubeSize, (0.5f + h) * cubeSize, y * cubeSize);
						go.transform.localScale = cubeSize * Vector3.one;
						go.transform.parent = digCubesContainer.transform;

						bool isBox = (x == boxX && h == boxH && y == boxY && hasBox);
						// Clearing the flag guarantees at most one box per group.
						if (isBox) hasBox = false;

						go.GetComponent<DigCube> ().initialize (randomColor, this, isBox);
					}
				}
			}
		}

		/// <summary>
		/// Draws/Instantiates piles when all cubes are destroyed.
		/// </summary>
		void spawnDigPiles(){
			int numOfPiles = 0;

			if (group.getCubeCount () < 10) {
				numOfPiles = 1;
			} else if (group.getCubeCount () < 100) {
				// The int Random.Range excludes its max, so 1 or 2 piles here.
				numOfPiles = UnityEngine.Random.Range (1, 3);
			} else if (group.getCubeCount () < 200) {
				numOfPiles = UnityEngine.Random.Range (2, 4);
			} else if (group.getCubeCount () < 300) {
				numOfPiles = UnityEngine.Random.Range (3, 5);
			} else if (group.getCubeCount () < 500) {
				numOfPiles = UnityEngine.Random.Range (5, 7);
			} else {
				numOfPiles = UnityEngine.Random.Range (6, 9);
			}

			int totalCount = group.getCubeCount();

			for (int i = 0; i < numOfPiles; i++) {
				int pileCount;
				if (i == numOfPiles - 1) {
					pileCount = totalCount;
					totalCount = 0;
				} else {
					// Each pile takes a third to a half of what remains; e.g. 120 left divided by
					// 3 gives 40. The last pile gets the rest, so the counts add up to the group
					// total.
					pileCount = (int)(totalCount / UnityEngine.Random.Range (2f, 4f));
					totalCount -= pileCount;
				}
				Vector3 pilePos = transform.position + new Vector3 (UnityEngine.Random.Range (-3f, 3f), 0, UnityEngine.Random.Range (-3f, 3f));
				DigPile pile = Instantiate (digPilePrefab).GetComponent<DigPile> ();
				// The pile starts at the group centre and then flies out to pilePos in its placing
				// animation.
				pile.transform.position = transform.position;
				pile.transform.parent = transform;
				pile.initialize(pilePos, pileCount);
				digPiles.Add (pile);
			}
		}
	}
}
