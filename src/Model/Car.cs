using System;
using Dig;

namespace Model
{
    /// <summary>
    /// A car the player owns: its type (see CarBuilder) and its upgrade level.
    /// </summary>
    [Serializable]
    public class Car
    {
        public string type;
        public int level;

        public Car(string type, int level)
        {
            this.type = type;
            this.level = level;
        }

        public CarProps props()
        {
            return CarBuilder.carPropsOf(this);
        }
    }
}
