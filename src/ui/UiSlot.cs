/*
 * Shows one garage slot as a card. A locked or null slot shows its unlock price, an empty slot
 * shows nothing, and an occupied slot shows the car's sprite, level, speed, per-trip capacity or
 * attack, and its upgrade price or "MAX". Pointer down, up, drop and drag events are passed to the
 * DragManager singleton. A click spends gold from PlayerPreferences on the current price: it
 * upgrades the car in an unlocked slot or unlocks a locked one, then renders again through init.
 * The price field is set by init and read by onClick and canBuy, so initialize must run before
 * clicks are handled.
 */
using data;
using DefaultNamespace;
using Dig;
using Model;
using UnibusEvent;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Color = UnityEngine.Color;

namespace ui
{
    public class UiSlot : MonoBehaviour
    {
        [SerializeField] private Image buttonImage;
        [SerializeField] private Text unlockPriceGoldText;
        [SerializeField] private RectTransform priceContainer;
        [SerializeField] private Text levelText;
        [SerializeField] private Image lockedImage;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private RectTransform infoPanel;
        [SerializeField] private Image capacityImage;
        [SerializeField] private Text capacityText;
        [SerializeField] private Text speedText;
        [SerializeField] private Color canBuyColor;
        [SerializeField] private Color cantBuyColor;
        [SerializeField] private Color maxedColor;
        [SerializeField] private Sprite deliverySprite;
        [SerializeField] private Sprite attackSprite;
        [SerializeField] private Color defaultBackgroundColor;
        
        /// <summary>
        /// May be null; init treats a null slot the same as a locked one.
        /// </summary>
        public GarageSlot slot;
        /// <summary>
        /// When true, every click dispatches GarageStateChanged, whether or not anything was
        /// bought.
        /// </summary>
        private bool isActionSlot;
        /// <summary>
        /// Cost of the next action: the unlock price for a locked slot and the upgrade price for an
        /// occupied one. It is null for an empty slot and for a car with no further upgrade.
        /// </summary>
        private Price price;

        private void Start()
        {
            // The EventTrigger is added at runtime. Pointer-up and drop both end the drag on this
            // slot and mark the event as used.
            var eventTrigger = gameObject.AddComponent<EventTrigger>();
            var onPointerDown = new EventTrigger.Entry {eventID = EventTriggerType.PointerDown};
            onPointerDown.callback.AddListener(eventData =>
            {
                DragManager.getInstance().beginDragFrom(this);
            });
            
            var onPointerUp = new EventTrigger.Entry {eventID = EventTriggerType.PointerUp};
            onPointerUp.callback.AddListener(eventData =>
            {
                DragManager.getInstance().endDragOnto(this);
                eventData.Use();
            });
            
            var onDrop = new EventTrigger.Entry {eventID = EventTriggerType.Drop};
            onDrop.callback.AddListener(eventData =>
            {
                DragManager.getInstance().endDragOnto(this);
                eventData.Use();
            });

            var onDrag = new EventTrigger.Entry {eventID = EventTriggerType.Drag};
            onDrag.callback.AddListener(eventData =>
            {
                DragManager.getInstance().onDrag();
            });

            eventTrigger.triggers.Add(onPointerDown);
            eventTrigger.triggers.Add(onPointerUp);
            eventTrigger.triggers.Add(onDrop);
            eventTrigger.triggers.Add(onDrag);
        }

        public void initialize(GarageSlot slot, bool isActionSlot)
        {
            this.slot = slot;
            this.isActionSlot = isActionSlot;
            init();
        }

        public void onClick()
        {
            // With no price, as for an empty or maxed slot, a click does nothing, not even the
            // action-slot dispatch.
            if(price == null)
                return;
            // For example, with a price of 100 gold that canBuyFor accepts on an unlocked slot,
            // the click logs "upgrade_car", vibrates, deducts 100, upgrades the car and renders
            // again with the next upgrade price.
            if (PlayerPreferences.canBuyFor(price) && !slot.isLocked)
            {
                Firebase.Analytics.FirebaseAnalytics.LogEvent("upgrade_car");
                Dig.Vibrator.shortFeedback();
                PlayerPreferences.decrementGoldBalanceBy(price.gold);
                GarageState.get().upgradeCar(slot.car);
                invalidate();
            }
            else if (PlayerPreferences.canBuyFor(price) && slot.isLocked)
            {
                Firebase.Analytics.FirebaseAnalytics.LogEvent("unlock_slot");
                PlayerPreferences.decrementGoldBalanceBy(price.gold);
                // Unlocking also notifies GarageState and dispatches SlotUnlocked, so other views
                // can update.
                GarageState.get().unlockSlot(slot);
                invalidate();
                GarageState.notifyAboutStateChange();
                Unibus.Dispatch(new SlotUnlocked());
            }
            if (isActionSlot)
            {
                Unibus.Dispatch(new GarageStateChanged());
            }
        }

        public void invalidate()
        {
            init();
        }

        private void init()
        {
            // The background and price are reset first, so values from an earlier render don't
            // carry over.
            backgroundImage.color = defaultBackgroundColor;
            price = null;
            
            if (slot == null || slot.isLocked)
            {
                buttonImage.gameObject.SetActive(false);
                levelText.text = string.Empty;
                // The unlock price is stored in price, which lets onClick take the unlock branch.
                price = CarBuilder.nextSlotUnlockPrice();
                setPrice(price);
                lockedImage.gameObject.SetActive(true);
                infoPanel.gameObject.SetActive(false);
                return;
            } 
            
            // An empty slot has no price, so the price display is hidden.
            if (slot.isEmpty())
            {
                setPrice(null);
                buttonImage.gameObject.SetActive(false);
                buttonImage.sprite = null;
                buttonImage.gameObject.SetActive(false);
                levelText.text = string.Empty;
                lockedImage.gameObject.SetActive(false);
                infoPanel.gameObject.SetActive(false);
                return;
            }
            
            if (slot.car != null)
            {
                buttonImage.sprite = CarBuilder.spriteOf(slot.car);
                buttonImage.gameObject.SetActive(true);
                levelText.text = slot.car.level.ToString();
                lockedImage.gameObject.SetActive(false);
                infoPanel.gameObject.SetActive(true);
                var carProps = slot.car.props();
                // The "0" format rounds to a whole number, so a speed of 12.6 shows as "13".
                speedText.text = carProps.speed.ToString("0");
                if (carProps.delivery)
                {
                    // Shows capacity times rounds per trip: capacity 5 with 2 rounds gives "5 X2".
                    // A car that neither delivers nor destroys keeps the earlier capacity text and
                    // sprite.
                    capacityText.text = carProps.capacity + " X" + carProps.roundsPerTrip;
                    capacityImage.sprite = deliverySprite;
                    backgroundImage.color = CarBuilder.getDeliverCarColor();
                }
                else if (carProps.destroy)
                {
                    capacityText.text = carProps.attack + " X" + carProps.roundsPerTrip;
                    capacityImage.sprite = attackSprite;
                    backgroundImage.color = CarBuilder.getAttackCarColor();
                }
                
            }
            setUpgradePrice();
        }

        public bool canBuy()
        {
            // Without a price there is nothing to buy, so the answer is false.
            if (price == null)
                return false;
            return PlayerPreferences.canBuyFor(price);
        }

        private void setUpgradePrice()
        {
            if(slot == null || slot.isLocked)
                return;
            
            if (slot == null || slot.isEmpty())
            {
                setPrice(null);
                return;
            }

            // A null upgrade price means the car can't be upgraded, so "MAX" is shown. Price then
            // stays null, so clicks on this slot do nothing.
            price = CarBuilder.upgradePriceOf(slot.car);
            if (price == null)
            {
                setMaxPrice();
            }
            else
            {
                setPrice(price);
            }
        }
        
        private void setPrice(Price price)
        {
            // A null price hides the price display. Otherwise the gold amount is shown, colored by
            // whether the player can afford it.
            if (price != null)
            {
                unlockPriceGoldText.text = Utils.goldStringOf(price.gold);
                unlockPriceGoldText.gameObject.SetActive(true);
                priceContainer.gameObject.SetActive(true);
                if (PlayerPreferences.canBuyFor(price))
                {
                    unlockPriceGoldText.color = canBuyColor;
                }
                else
                {
                    unlockPriceGoldText.color = cantBuyColor;
                }
            }
            else
            {
                unlockPriceGoldText.gameObject.SetActive(false);
                priceContainer.gameObject.SetActive(false);
            }
        }
        
        private void setMaxPrice()
        {
            unlockPriceGoldText.gameObject.SetActive(true);
            priceContainer.gameObject.SetActive(true);
            // Shown in the maxed color in place of a gold amount.
            unlockPriceGoldText.text = "MAX";
            unlockPriceGoldText.color = maxedColor;
        }
    }
}
