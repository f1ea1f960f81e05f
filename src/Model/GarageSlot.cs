using System;

namespace Model
{
    [Serializable]
    public class GarageSlot
    {
        public Car car;
        public bool isLocked;

        public bool isEmpty()
        {
            return car == null || string.IsNullOrEmpty(car.type);
        }
    }
}
