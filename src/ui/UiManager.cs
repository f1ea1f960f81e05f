using System.Collections.Generic;
using data;
using DefaultNamespace;
using Dig;
using Model;
using UnibusEvent;
using UnityEngine;

namespace ui
{
    /// <summary>
    /// The main screen: a dispatch button per dig slot, the gift popup, and the garage's slots,
    /// shown only while every car is home.
    /// </summary>
    public class UiManager : MonoBehaviour
    {
        private static UiManager instance;

        [SerializeField] private GameObject remoteSlotPrefab;
        [SerializeField] private Transform remoteSlotsContainer;
        [SerializeField] private GameObject newGiftPopup;
        [SerializeField] private UiSlot[] garageSlots;
        [SerializeField] private GameObject garagePanel;

        private readonly List<UiRemoteSlot> remoteSlots = new List<UiRemoteSlot>();

        public static UiManager getInstance()
        {
            return instance;
        }

        void Awake()
        {
            instance = this;
        }

        void OnEnable()
        {
            this.BindUntilDisable<BoxCollected>(message => PlayerPreferences.incrementBoxCount());
            this.BindUntilDisable<GarageStateChanged>(message => initGarageSlots());
            this.BindUntilDisable<DigSlotStateChanged>(message =>
                garagePanel.SetActive(remoteSlots.TrueForAll(remoteSlot => remoteSlot.isReady())));
        }

        void Start()
        {
            initGarageSlots();
        }

        public void setRemoteSlots(List<DigSlot> digSlots)
        {
            foreach (var digSlot in digSlots)
            {
                var remoteSlot = Instantiate(remoteSlotPrefab).GetComponent<UiRemoteSlot>();
                remoteSlot.transform.SetParent(remoteSlotsContainer, false);
                remoteSlot.initialize(digSlot);
                remoteSlots.Add(remoteSlot);
            }
        }

        public void clearRemoteSlots()
        {
            foreach (var remoteSlot in remoteSlots)
            {
                Destroy(remoteSlot.gameObject);
            }

            remoteSlots.Clear();
        }

        public void resetRemoteSlots()
        {
            foreach (var remoteSlot in remoteSlots)
            {
                remoteSlot.reset();
            }
        }

        public void showNewGiftPopup()
        {
            newGiftPopup.SetActive(true);
        }

        private void initGarageSlots()
        {
            var slots = GarageState.get().slots;
            for (int i = 0; i < garageSlots.Length; i++)
            {
                garageSlots[i].initialize(slots[i], true);
            }
        }
    }
}
