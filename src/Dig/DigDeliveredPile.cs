using UnityEngine;

namespace Dig
{
	///<summary>
    /// The delivered pile is the round pile inside the main level, represented as percentage.
	///</summary>
	public class DigDeliveredPile : MonoBehaviour {
		const float incrementInterval = 0.3f;       // seconds for updating label value.
		float lastIncrementTime;                    // last time increment was at.

		[SerializeField] UnityEngine.UI.Text text;  // ref to reward target progress number.

		int targetPercentage;                       // target percentage count
		int currentPercentage;                      // current percentage count, which goes until the float value reaches the target.

		/// <summary>
		/// Sets the target percentage accordingly to the passed progress.
		/// </summary>
		public void setProgress(float progress){
			// e.g. progress 0.456 gives 45; the cast truncates.
			targetPercentage = (int)((progress / 1.0f) * 100f);
		}
		
		/// <summary>
		/// Sets initial values for percentages. To be called on level reset.
		/// </summary>
		public void reset(){
			
			targetPercentage = 0;
			currentPercentage = 0;

			invalidate();
		}

	    void LateUpdate (){
	        // The shown counter only climbs, so a target below the current value is never shown.
	        if (currentPercentage == targetPercentage) return;
	        // One step every incrementInterval.
	        if (Time.time - lastIncrementTime < incrementInterval) return;
	        lastIncrementTime = Time.time;

	        currentPercentage++;
	        // The clamp keeps the count from passing the target.
	        if (currentPercentage > targetPercentage) currentPercentage = targetPercentage;
	        
	        invalidate();
	    }

	    void invalidate(){
	        text.text = currentPercentage + "%";
	    }
	}
}
