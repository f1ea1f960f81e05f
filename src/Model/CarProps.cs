namespace Model
{
    /// <summary>
    /// What a car does on a trip, worked out by CarBuilder.carPropsOf.
    /// </summary>
    public class CarProps
    {
        public bool delivery;
        public bool destroy;
        public int capacity;
        public float speed;
        public int attack;
        public int roundsPerTrip;
    }
}
