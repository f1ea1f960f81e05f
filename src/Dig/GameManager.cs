using UnityEngine;
using System.Collections;
using DefaultNamespace;
using Dig;
using Model;
using UnibusEvent;

namespace Dig{
	///<summary>
	/// The game.
	///</summary>
	public class GameManager : MonoBehaviour {

		public static bool firstLevelOnboarding = false;

		[SerializeField] UnityEngine.UI.Slider levelProgressSlider; // current level progress slider
		[SerializeField] UnityEngine.UI.Text levelText;             // reference to level label
		[SerializeField] UnityEngine.UI.Text goldText;              // reference to gold balance label
		[SerializeField] UnityEngine.UI.Text goldBoostText;         // reference to the x2 boost label
		[SerializeField] DigDeliveredPile deliveredPile;            // reference to the big round pile in the beginning.

		LevelSpawner levelSpawner;
		CarManager carManager;

		int playerLevel = 1;                                        // same as the level on level size and cube size and piles spawning algorithm
		int cubesRemaining;                                         // decremented after a car delivers cubes
		LevelData currentLevelData;                                 // holds info about the current instantiated level
		int goldBoost = 1;                                          // multiplier used to earn gold - added after an ad watch
		float goldBoostEndsAt;                                      // this marks the end at time, at which goldBoost is again 1, can watch another ad for x2

		#region MonoBehaviour
		
		void Awake(){
			levelSpawner = GetComponent<LevelSpawner>();
			carManager = GetComponent<CarManager>();
		}

		void OnDestroy(){
		}


		
		
		void Start()
		{
			carManager.initialize();
			loadNextLevel();
			setGoldText(data.PlayerPreferences.getGoldBalance());
		}
		
		void OnEnable()
		{
			// delivered cube going to pile in the center of the level.
			this.BindUntilDisable<CubesDelivered>((message) => {
				// A car returning with more cubes than remain pushes cubesRemaining below zero; that
				// completes the level too.
				cubesRemaining -= message.count;
				// Gold earned = cubes × level multiplier × boost (1 or 2).
				data.PlayerPreferences.incrementGoldBalanceBy((int)(message.count * getGoldMultiplier() * goldBoost));
				deliveredPile.setProgress(1 - (cubesRemaining / (float)currentLevelData.cubeCount));
				if (cubesRemaining <= 0) completeLevel();
			});
			
			this.BindUntilDisable<GoldCountChanged>((message) => {
				setGoldText(message.newCount);	
			});

			this.BindUntilDisable<DigCubeGroupDestroyed>((message) => {
				// Piles appear or vanish, so the nav mesh is rebuilt to reflect new obstacles.
				levelSpawner.rebuildNavMeshSurface();
                if (firstLevelOnboarding){ ui.UiOnboarding.showDispatchCar(); firstLevelOnboarding = false; }
			});

			this.BindUntilDisable<EntirePileCollected>((message) => {
				levelSpawner.rebuildNavMeshSurface();
			});
			
			this.BindUntilDisable<GoldBoostUnlocked>((message) => {
				// A new boost restarts the timer rather than extending it.
				goldBoostEndsAt = Time.time + LevelBuilder.goldBoostTime();
			});
	}
		
		void LateUpdate(){
			if (goldBoostEndsAt > Time.time) {
				goldBoostText.gameObject.SetActive(true);
				int secondsLeft = (int)(goldBoostEndsAt - Time.time);
				goldBoostText.text = secondsLeft + "s X2";
				// goldBoost is refreshed every frame, so it falls back to 1 the frame after the
				// timer ends.
				goldBoost = 2;
			} else {
				goldBoostText.gameObject.SetActive(false);
				goldBoost = 1;
			}
		}
		
		#endregion
		
		#region API

		// ---- LEVEL
		void loadNextLevel(){
			int currentLevel = data.PlayerPreferences.getCurrentLevel();
			int currentCompletedLevels = data.PlayerPreferences.getCurrentCompletedLevels();
            if (currentLevel == 1 && currentCompletedLevels == 0) {firstLevelOnboarding = true; ui.UiOnboarding.showDestroyCubes();}
			float progressRatio = LevelCalculator.progressFor(currentCompletedLevels, currentLevel);
			// The 0.999 margin allows for float error in the progress ratio.
			if (progressRatio >= 0.999f) {
				data.PlayerPreferences.incrementCurrentLevel ();
				data.PlayerPreferences.resetCurrentCompletedLevels ();

				Unibus.Dispatch(new LeveledUp(currentLevel+1));
				// Firebase analytics.
				Firebase.Analytics.FirebaseAnalytics.LogEvent ("leveled_up", "level", currentLevel+1);
                ui.UiGameCenter.getInstance().reportLevel(currentLevel+1);
			}
			// Preferences are read again because the branch above may have changed them.
			initializeLevel(data.PlayerPreferences.getCurrentLevel(), data.PlayerPreferences.getCurrentCompletedLevels());
		}

		/// <summary>
		/// Generates and spawns the level, then resets cars, slots and the delivered pile.
		/// </summary>
		void initializeLevel(int level, int completedLevels){
			levelProgressSlider.value = LevelCalculator.progressFor(completedLevels, level);
			levelText.text = "LEVEL " + level;
			
			LevelData ld = LevelBuilder.generateFor(level);
			currentLevelData = ld;
			
			DigCamera.getInstance().clear();
			DigCamera.getInstance().addTarget(deliveredPile.transform, true);
			levelSpawner.spawn(ld);
			cubesRemaining = ld.cubeCount;
			carManager.reset();
			ui.UiManager.getInstance ().resetRemoteSlots ();
			playerLevel = level;
			deliveredPile.reset();
		}

		void completeLevel(){
			StartCoroutine(completeLevelDelayed());
		}

		IEnumerator completeLevelDelayed(){
			
			// The short delay lets the last delivery's effects show before the level is torn down.
			yield return new WaitForSeconds(0.2f);
			
			clear();
			// Incremented before loadNextLevel so its progress check counts the level just
			// finished.
			data.PlayerPreferences.incrementCurrentCompletedLevels();
			loadNextLevel();
		}

		/// <summary>
		/// unload current level from scene prior to new level construction.
		/// </summary>
		void clear(){
			currentLevelData = null;
			levelSpawner.despawnAll();
		}

		// ---- GOLD

		void setGoldText(int balance){
			goldText.text = Utils.goldStringOf(balance);
		}
		
		float getGoldMultiplier(){
			return LevelCalculator.goldMultiplierFor(playerLevel) * LevelCalculator.secondaryGoldMultiplierFor(playerLevel);
		}
		
		#endregion
	}
}
