using data;
using Model;
using UnityEngine;

namespace ui
{
    /// <summary>
    /// Moves a car between garage slots by dragging it from one onto another.
    /// </summary>
    public class DragManager : MonoBehaviour
    {
        private static DragManager instance;

        private UiSlot draggedFrom;
        private bool isDragging;

        void Awake()
        {
            instance = this;
        }

        public static DragManager getInstance()
        {
            return instance;
        }

        public void beginDragFrom(UiSlot slot)
        {
            draggedFrom = slot;
            isDragging = false;
        }

        public void onDrag()
        {
            isDragging = draggedFrom != null;
        }

        /// <summary>
        /// The release on the pressed slot arrives before the drop on the slot under the pointer, so
        /// only another slot ends the drag. The car changes places with whatever that slot holds.
        /// </summary>
        public void endDragOnto(UiSlot slot)
        {
            if (!isDragging || slot == draggedFrom)
            {
                return;
            }

            var from = draggedFrom.slot;
            draggedFrom = null;
            isDragging = false;
            if (from.isLocked || from.isEmpty() || slot.slot.isLocked)
            {
                return;
            }

            var car = slot.slot.car;
            slot.slot.car = from.car;
            from.car = car;
            PlayerPreferences.setGarageState(GarageState.get());
            GarageState.notifyAboutStateChange();
        }
    }
}
