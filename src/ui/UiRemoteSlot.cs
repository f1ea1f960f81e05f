/*
 * Shows one dig slot's car as a button: its sprite and level, or the empty-slot color, over a
 * background tinted by car kind. Clicking an available car asks the DigSlot to handle the click,
 * and on success the slot turns busy, shifts up and is tinted. While enabled, the slot listens for
 * DigCarReturned and becomes available again when its own car comes back. Each of these state
 * changes dispatches DigSlotStateChanged. The click and event handlers read digSlot, so they rely
 * on initialize having set it.
 */
using System;
using DefaultNamespace;
using Dig;
using UnibusEvent;
using UnityEngine;
using UnityEngine.UI;

namespace ui
{
    public class UiRemoteSlot : MonoBehaviour
    {
        /// <summary>
        /// Set by initialize; hasDigCar, isReady, onClick and the return handler all dereference
        /// it.
        /// </summary>
        [NonSerialized] public DigSlot digSlot;

        [SerializeField] private Image image;
        [SerializeField] private Text levelText;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private Color busyCarColor;
        [SerializeField] private Color emptySlotColor;
        [SerializeField] private Color defaultBackgroundColor;

        /// <summary>
        /// Vertical shift in world units: the image and background move up by this amount when the
        /// car goes busy and down when it comes back.
        /// </summary>
        private const float selectedOffset = 0.2f;
        /// <summary>
        /// Cleared only by a successful click; restored by initialize or by a DigCarReturned for
        /// this slot's car.
        /// </summary>
        private bool isCarAvailable = true;

        private bool hasDigCar()
        {
            return digSlot.digCar != null;
        }
        
        public void initialize(DigSlot digSlot)
        {
            this.digSlot = digSlot;
            // Availability is reset to true whatever state a reused slot was in before.
            isCarAvailable = true;
            if (hasDigCar())
            {
                image.sprite = CarBuilder.spriteOf(digSlot.slot.car);
                levelText.text = digSlot.slot.car.level.ToString();
            }
            else
            {
                image.color = emptySlotColor;
                levelText.text = string.Empty;
            }

            setBackground();
        }

        private void OnDisable()
        {
            // Paired with OnEnable so that a disabled slot receives no returns.
            Unibus.Unsubscribe<DigCarReturned>(handleDigCarReturned);
        }

        private void handleDigCarReturned(DigCarReturned message)
        {
            // Only the return of this slot's own car changes its state.
            if (message.digCar == digSlot.digCar)
            {
                isCarAvailable = true;
                Vibrator.shortFeedback();
                invalidate();
            }
        }

        private void OnEnable()
        {
            Unibus.Subscribe<DigCarReturned>(handleDigCarReturned);
        }

        public void reset()
        {
            
        }

        public bool isReady()
        {
            // An empty slot counts as ready, so it never holds up a check for pending cars.
            return isCarAvailable || !hasDigCar();
        }

        public void onClick()
        {
            if(!isCarAvailable  || !hasDigCar())
                return;

            // The slot turns busy only when digSlot.handleClick reports success.
            if (digSlot.handleClick())
            {
                isCarAvailable = false;
                invalidate();
                if (digSlot.slot.car.props().delivery)
                {
                    UiOnboarding.hideDispatchCar();
                }
                else if (digSlot.slot.car.props().destroy)
                {
                    if(GameManager.firstLevelOnboarding)
                        UiOnboarding.hideDestroyCubes();
                }
            }
        }

        private void invalidate()
        {
            // Both images are placed at the image's position plus or minus the offset. For
            // example, an image at y = 1.0 moves to 1.2 when the car goes busy and back to 1.0
            // when it returns.
            if (isCarAvailable)
            {
                var position = image.rectTransform.position;
                position.y -= selectedOffset;
                backgroundImage.rectTransform.position = position;
                image.rectTransform.position = position;
                image.color = Color.white;
            }
            else
            {
                image.color = busyCarColor;
                var position = image.rectTransform.position;
                position.y += selectedOffset;
                backgroundImage.rectTransform.position = position;
                image.rectTransform.position = position;
            }
            Unibus.Dispatch(new DigSlotStateChanged());
        }

        private void setBackground()
        {
            // A missing car or an empty type uses the default color. Otherwise a delivery car gets
            // the delivery color and any other car gets the attack color.
            if (digSlot.slot.car == null || digSlot.slot.car.type == null ||
                digSlot.slot.car.type.Equals(string.Empty))
            {
                backgroundImage.color = defaultBackgroundColor;
                return;
            }
            if (digSlot.slot.car.props().delivery)
            {
                backgroundImage.color = CarBuilder.getDeliverCarColor();
            }
            else
            {
                backgroundImage.color = CarBuilder.getAttackCarColor();
            }
        }
    }
}
