/*
 * Builds one DigSlot object per unlocked garage slot from GarageState, lines the slots up along
 * the z axis and hands the list to the UI manager. initialize must run before reset, because reset
 * walks the list that init creates. While the component is enabled, each GarageStateChanged
 * message tears the slots down and rebuilds them.
 */
using System.Collections.Generic;
using UnibusEvent;
using UnityEngine;
using UnityEngine.AI;

namespace Dig
{
    public class CarManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject slotPrefab;

        private List<DigSlot> gameSlots;

        void OnEnable()
        {
            this.BindUntilDisable<DefaultNamespace.GarageStateChanged>(message =>
            {
                clear();
                init();
            });
        }

        public void initialize()
        {
            init();
        }

        public void reset()
        {
            foreach (var digSlot in gameSlots)
            {
                digSlot.reset();
            }
        }

        private void init()
        {
            gameSlots = new List<DigSlot>();
            var gameSlotData = Model.GarageState.get();
            // Spacing is 2.4 units, and positions use each slot's index among all slots, locked
            // ones included. With 3 unlocked slots at indexes 0 to 2, halfWidth is 3.6 and z runs
            // -3.6, -1.2, 1.2.
            float halfWidth = gameSlotData.unlockedSlotsCount() * 2.4f / 2 ;
            for (int i = 0; i < gameSlotData.slots.Count; i++)
            {
                if (gameSlotData.slots[i].isLocked)
                {
                    continue;
                }
                DigSlot newDigSlot =  Instantiate(slotPrefab).GetComponent<DigSlot>();
                newDigSlot.transform.position = new Vector3(0, 1.4f, -halfWidth + i * 2.4f);
                gameSlots.Add(newDigSlot);   
                newDigSlot.initialize(gameSlotData.slots[i]);
            }
            
            ui.UiManager.getInstance().setRemoteSlots(gameSlots);
        }
        
        private void clear()
        {
            if (gameSlots == null || gameSlots.Count == 0)
            {
                return;
            }
            
            foreach (var digSlot in gameSlots)
            {
                digSlot.prepareToDestroy();
                // Deactivating first hides the slot at once, since Destroy only takes effect at
                // the end of the frame.
                digSlot.gameObject.SetActive(false);
                Destroy(digSlot.gameObject);
            }
            
            gameSlots.Clear();
            gameSlots = null;
            
            ui.UiManager.getInstance().clearRemoteSlots();
        }
    }
}
