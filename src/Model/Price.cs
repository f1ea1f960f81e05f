namespace Model
{
    public class Price
    {
        public int gold;
        public int gems;

        public Price(int gold, int gems)
        {
            this.gold = gold;
            this.gems = gems;
        }
    }
}
