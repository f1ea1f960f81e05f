using System;
using System.Collections.Generic;
using data;
using DefaultNamespace;
using Dig;
using UnibusEvent;

namespace Model
{
    /// <summary>
    /// The player's garage: one slot per CarBuilder.SLOT_COUNT. Every change is saved at once.
    /// </summary>
    [Serializable]
    public class GarageState
    {
        private static GarageState instance;

        public List<GarageSlot> slots;

        /// <summary>
        /// Read from PlayerPrefs once; a first start gets the two starting cars and locks the rest.
        /// </summary>
        public static GarageState get()
        {
            if (instance == null)
            {
                instance = PlayerPreferences.getGarageState() ?? startingState();
            }

            return instance;
        }

        private static GarageState startingState()
        {
            var state = new GarageState {slots = new List<GarageSlot>()};
            for (int i = 0; i < CarBuilder.SLOT_COUNT; i++)
            {
                state.slots.Add(new GarageSlot {isLocked = i > 1});
            }

            state.slots[0].car = CarBuilder.getStartingCar();
            state.slots[1].car = CarBuilder.getSecondStartingCar();
            return state;
        }

        public static void notifyAboutStateChange()
        {
            Unibus.Dispatch(new GarageStateChanged());
        }

        public int unlockedSlotsCount()
        {
            return slots.FindAll(slot => !slot.isLocked).Count;
        }

        public void upgradeCar(Car car)
        {
            car.level++;
            PlayerPreferences.setGarageState(this);
        }

        public void unlockSlot(GarageSlot slot)
        {
            slot.isLocked = false;
            PlayerPreferences.setGarageState(this);
        }
    }
}
