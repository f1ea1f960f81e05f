/*
 * Message classes passed over the Unibus event bus: one side dispatches an instance, and listeners
 * bound to that exact type receive it. Some carry a public field with the relevant game object or
 * number, while the empty ones signal by their type alone. In the shown code PlayerPreferences
 * dispatches GoldCountChanged after each gold change, and CarManager rebuilds its slots on
 * GarageStateChanged.
 */
using Model;
using UnibusEvent;

namespace DefaultNamespace
{
    
    public class CubeDestroyed
    {
        public Dig.DigCube digCube;
        public CubeDestroyed(Dig.DigCube digCube)
        {
            this.digCube = digCube;
        }
    }
    
    public class CubesDelivered
    {
        public int count;
        public CubesDelivered(int count)
        {
            this.count = count;
        }
    }
    
    public class DigCarReturned
    {
        public Dig.DigCar digCar;
        public DigCarReturned(Dig.DigCar digCar)
        {
            this.digCar = digCar;
        }
    }
    
    public class DigCubeGroupDestroyed
    {
        public DigCubeGroupDestroyed()
        {
            
        }
    }
    
    public class DigSlotSelected
    {
        public Dig.DigSlot digSlot;
        public DigSlotSelected(Dig.DigSlot digSlot)
        {
            this.digSlot = digSlot;
        }
    }
    
    public class DigSlotStateChanged
    {
        public DigSlotStateChanged()
        {
            
        }
    }
    
    public class EntirePileCollected
    {
        public EntirePileCollected()
        {
            
        }
    }
    
    /// <summary>
    /// CarManager listens for this and tears down, then rebuilds, every unlocked slot.
    /// </summary>
    public class GarageStateChanged
    {
        public GarageStateChanged()
        {
            
        }
    }
    
    public class GoldBoostUnlocked
    {
        public GoldBoostUnlocked()
        {
            
        }
    }
    
    /// <summary>
    /// newCount is the balance after the change, not the difference; PlayerPreferences passes the
    /// stored total.
    /// </summary>
    public class GoldCountChanged
    {
        public int newCount;
        public GoldCountChanged(int newCount)
        {
            this.newCount = newCount;
        }
    }
    
    public class LevelCompleted
    {
        public LevelCompleted()
        {
            
        }
    }
    
    public class LeveledUp
    {
        public int newLevel;
        public LeveledUp(int newLevel)
        {
            this.newLevel = newLevel;
        }
    }
    
    public class NewCarInInventory
    {
        public NewCarInInventory()
        {
            
        }
    }
    
    public class SlotUnlocked
    {
        public SlotUnlocked()
        {
            
        }
    }
}
