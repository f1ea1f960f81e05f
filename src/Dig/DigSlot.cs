using UnityEngine;
using DefaultNamespace;
using Model;
using UnibusEvent;

namespace Dig{
	///<summary>
	/// One of the car areas on the main interface, may contain or not a DigCar.
	///</summary>
	public class DigSlot : MonoBehaviour {

		public GarageSlot slot;
		bool isSelected;
		[System.NonSerialized] public DigCar digCar;

		/// <summary>
		/// Called at ctor. Sets initial state for this instance with its proper data.
		/// </summary>
		public void initialize(GarageSlot slot){
			this.slot = slot;
			// A slot with no car or no car type leaves digCar null, and handleClick then returns
			// false.
			if (slot.car != null && slot.car.type != null) {
				digCar =  CarBuilder.instantiateDigCarFrom (slot.car);
				digCar.initialize (transform, slot.car);
			}
		}

		public void reset(){
		}

		/// <summary>
		/// Called from UiManager, when dispatching a car from this slot.
		/// </summary>
		public bool handleClick(){
			// Only go on if the car exists and is idle...
			if (digCar == null || !isCarReady()) return false;
			// ... and send it to its known target chain
			return digCar.dispatch();
		}

		/// <summary>
		/// Called from UiManager, prior to Destroying this game object to wipe off the car instance.
		/// </summary>
		public void prepareToDestroy(){
			if (digCar != null) {
				Destroy (digCar.gameObject);
				// slot is only cleared when a car existed.
				slot = null;
			}
		}

		#region Internal
		bool isCarReady(){
			if (digCar == null) return false; 
			return digCar.isAvailable ();
		}
		#endregion
	}
}
