/*
 * Toggles two optional child models on a car, starting with the bomb shown and the delivery model
 * hidden. Each show or dismiss call does nothing when its model is unassigned, so a prefab may
 * lack either model.
 */
using Model;
using UnibusEvent;
using UnityEngine;

namespace Dig
{
    public class CarModel : MonoBehaviour
    {
        [SerializeField] private GameObject deliveryModel;

        [SerializeField] private GameObject bombModel;

        /// <summary>
        /// Sets the default look before any caller switches it.
        /// </summary>
        private void Awake()
        {
            dismissDelivery();
            showBomb();
        }

        public void showDelivery()
        {
            if (deliveryModel == null)
            {
                return;
            }

            deliveryModel.SetActive(true);
        }

        public void dismissDelivery()
        {
            if (deliveryModel == null)
            {
                return;
            }

            deliveryModel.SetActive(false);
        }

        public void showBomb()
        {
            if (bombModel == null)
            {
                return;
            }

            bombModel.SetActive(true);
        }

        public void dismissBomb()
        {
            if (bombModel == null)
            {
                return;
            }

            bombModel.SetActive(false);
        }
    }
}
