namespace Model
{
    /// <summary>
    /// What a gift box holds.
    /// </summary>
    public class BoxLoot
    {
        public Car car;

        public BoxLoot(Car car)
        {
            this.car = car;
        }
    }
}
