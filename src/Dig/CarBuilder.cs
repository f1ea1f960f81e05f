/*
 * Static catalogue of car types with the formulas for their stats, prices and unlocks, plus
 * loot-box timing. A scene CarBuilder registers itself in Awake so that static methods can reach
 * its prefab and colors. The car type string drives everything: TRUCK, BUGGY or RACECAR picks the
 * base stats, D_ marks a delivery car, and the trailing digit sets both the price tier and the
 * rounds per trip. Unlocks come from carLevelUnlockMapping, read against the level stored in
 * PlayerPreferences.
 */
using System;
using System.Collections.Generic;
using data;
using Model;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Dig
{
    public class CarBuilder : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake and read by the color getters and instantiateDigCarFrom, which throw if no
        /// CarBuilder has awoken yet.
        /// </summary>
        protected static CarBuilder instance;

        [SerializeField] 
        private GameObject carPrefab;

        [SerializeField] 
        private Color deliverCarColor;

        [SerializeField] 
        private Color attackCarColor;

        public static String CAR_A_TRUCK_1 = "A_TRUCK_1";
        public static String CAR_A_TRUCK_2 = "A_TRUCK_2";
        public static String CAR_A_TRUCK_3 = "A_TRUCK_3";
        public static String CAR_A_BUGGY_1 = "A_BUGGY_1";
        public static String CAR_A_BUGGY_2 = "A_BUGGY_2";
        public static String CAR_A_BUGGY_3 = "A_BUGGY_3";
        public static String CAR_A_RACECAR_1 = "A_RACECAR_1";
        public static String CAR_A_RACECAR_2 = "A_RACECAR_2";
        public static String CAR_A_RACECAR_3 = "A_RACECAR_3";
        public static String CAR_D_TRUCK_1 = "D_TRUCK_1";
        public static String CAR_D_TRUCK_2 = "D_TRUCK_2";
        public static String CAR_D_TRUCK_3 = "D_TRUCK_3";
        public static String CAR_D_BUGGY_1 = "D_BUGGY_1";
        public static String CAR_D_BUGGY_2 = "D_BUGGY_2";
        public static String CAR_D_BUGGY_3 = "D_BUGGY_3";
        public static String CAR_D_RACECAR_1 = "D_RACECAR_1";
        public static String CAR_D_RACECAR_2 = "D_RACECAR_2";
        public static String CAR_D_RACECAR_3 = "D_RACECAR_3";

        public static int SLOT_COUNT = 7;

        public static int INVENTORY_COUNT = 20;

        public static int BOX_DROP_INTERVAL_SECONDS = 60;

        /// <summary>
        /// Base of the exponential slot price: each unlocked slot multiplies the next price by six.
        /// </summary>
        private static float slotUnlockPriceMultiplier = 6;

        private static float carUpgradeMultiplier = 2.4f;

        private static float SPEED_SLOW = 7f;
        private static float SPEED_MEDIUM = 10f;
        private static float SPEED_FAST = 12.5f;
        private static int CAPACITY_LOW = 30;
        private static int CAPACITY_MEDIUM = 50;
        private static int CAPACITY_HIGH = 70;
        private static int DAMAGE_LOW = 20;
        private static int DAMAGE_MEDIUM = 40;
        private static int DAMAGE_HIGH = 60;

        /// <summary>
        /// Per-level upgrade fractions: each level past 1 adds this fraction of the base stat
        /// linearly, not compounded.
        /// </summary>
        private static float TRUCK_SPEED_UPGRADE_MULTIPLIER = 0.07f;
        private static float BUGGY_SPEED_UPGRADE_MULTIPLIER = 0.1f;
        private static float RACECAR_SPEED_UPGRADE_MULTIPLIER = 0.12f;

        private static float TRUCK_CAPACITY_UPGRADE_MULTIPLIER = 0.19f;
        private static float BUGGY_CAPACITY_UPGRADE_MULTIPLIER = 0.16f;
        private static float RACECAR_CAPACITY_UPGRADE_MULTIPLIER = 0.12f;
        
        private static float TRUCK_DAMAGE_UPGRADE_MULTIPLIER = 0.22f;
        private static float BUGGY_DAMAGE_UPGRADE_MULTIPLIER = 0.16f;
        private static float RACECAR_DAMAGE_UPGRADE_MULTIPLIER = 0.12f;

        public static Color getDeliverCarColor()
        {
            return instance.deliverCarColor;
        }

        public static Color getAttackCarColor()
        {
            return instance.attackCarColor;
        }

        private static bool spawnedStartAttackBox = false;
        private static bool gavePlayerStartAttackCar = false;

        /// <summary>
        /// Time.time of the last box drop; static, so it is shared by every caller and kept for the
        /// whole run.
        /// </summary>
        private static float lastBoxDropTime = 0f;
        
        /// <summary>
        /// Maps player level to the car type unlocked at it, so levels 3 and 5 unlock nothing.
        /// Entries with a key at or below the current level count as unlocked for random loot, and
        /// keys 0 and 1 are the two starting cars.
        /// </summary>
        public static Dictionary<int, string> carLevelUnlockMapping = new Dictionary<int, string>()
        {
            {0, CAR_D_BUGGY_1}, 
            {1, CAR_A_BUGGY_1},
            
            {2, CAR_D_TRUCK_1},
            {4, CAR_A_TRUCK_1},
            
            {6, CAR_D_RACECAR_1},
            {7, CAR_A_RACECAR_1},
            
            {8, CAR_D_TRUCK_2},
            {9, CAR_A_TRUCK_2},
            
            {10, CAR_D_BUGGY_2},
            {11, CAR_A_BUGGY_2},
            
            {12, CAR_D_RACECAR_2},
            {13, CAR_A_RACECAR_2},

            {14, CAR_D_TRUCK_3},
            {15, CAR_A_TRUCK_3},
            
            {16, CAR_D_BUGGY_3},
            {17, CAR_A_BUGGY_3},
            
            {18, CAR_D_RACECAR_3},
            {19, CAR_A_RACECAR_3}
        };

        /// <summary>
        /// Returns 0 or 100 as a drop chance. Level 1 never drops, level 2 always drops, and later
        /// levels drop once more than 60 seconds have passed since the last drop: a last drop at
        /// 100 s gives 0 until Time.time passes 160. Every 100 result records the drop time, so
        /// calling this also uses up the chance.
        /// </summary>
        public static int getBoxChance()
        {
            if (PlayerPreferences.getCurrentLevel() == 1)
            {
                return 0;
            }

            if (PlayerPreferences.getCurrentLevel() == 2)
            {
                lastBoxDropTime = Time.time;
                return 100;
            }

            if (Time.time - lastBoxDropTime > BOX_DROP_INTERVAL_SECONDS)
            {
                lastBoxDropTime = Time.time;
                return 100;
            }

            return 0;
        }

        /// <summary>
        /// Collects every car whose unlock level is at or below the current level and picks one
        /// uniformly, since Random.Range with ints excludes the upper bound. The key 0 entry keeps
        /// the list non-empty for any level of 0 or more.
        /// </summary>
        private static Car randomUnlockedCar()
        {
            List<String> unlockedCars = new List<string>();
            foreach (var mapping in carLevelUnlockMapping)
            {
                if (mapping.Key <= PlayerPreferences.getCurrentLevel())
                {
                    unlockedCars.Add(mapping.Value);
                }
            }
            
            return new Car(unlockedCars[Random.Range(0, unlockedCars.Count)], 1);
        }

        /// <summary>
        /// The starting cars are the level-0 and level-1 entries, both built at car level 1.
        /// </summary>
        public static Model.Car getStartingCar()
        {
            return new Car(carLevelUnlockMapping[0], 1);
        }

        public static Car getSecondStartingCar()
        {
            return new Car(carLevelUnlockMapping[1], 1);
        }

        /// <summary>
        /// Spawns a new instance of the serialized car prefab and returns its DigCar component.
        /// </summary>
        public static DigCar instantiateDigCarFrom(Car car)
        {
            DigCar digCar = Instantiate(instance.carPrefab).GetComponent<DigCar>();
            return digCar;
        }

        public static Sprite spriteOf(Car car)
        {
            return ResourcesManager.carSpriteOf(car.type, car.level);
        }

        public static Price nextSlotUnlockPrice()
        {
            int slotCount = GarageState.get().unlockedSlotsCount();
            // The price grows as 100 * 6^(slots - 1): one unlocked slot makes the next cost 100,
            // two make it 600 and three 3600. With zero unlocked slots, the cast truncates 16.67
            // to 16.
            int gold = (int) (100 * Mathf.Pow(slotUnlockPriceMultiplier, slotCount - 1));
            return new Price(gold, 0);
        }

        /// <summary>
        /// The type suffix sets a base of 50 for _1, 200 for _2, 400 for _3 and 0 for none. The
        /// base is then scaled by 2.4^(level - 1), so a level-3 tier-1 car costs (int)(50 * 5.76) =
        /// 288 gold.
        /// </summary>
        public static Price upgradePriceOf(Car car)
        {
            int price = 0;
            if (car.type.Contains("_1"))
            {
                price = 50;
            }
            else if (car.type.Contains("_2"))
            {
                price = 200;
            }
            else if (car.type.Contains("_3"))
            {
                price = 400;
            }
            
            int gold = (int) (price * (Mathf.Pow(carUpgradeMultiplier, car.level - 1)));
            return new Price(gold, 0);
        }

        /// <summary>
        /// Counts box loot handed out at level 2; it is static and only incremented, so the count
        /// spans the whole run.
        /// </summary>
        private static int spawned2LevelBoxes = 0;
        
        /// <summary>
        /// Builds stats from the type: speed, capacity and damage start from the TRUCK, BUGGY or
        /// RACECAR base, then add base * fraction * (level - 1). A level-3 truck gets speed 7 +
        /// 7*0.07*2 = 7.98, capacity 70 + (int)26.6 = 96 and damage 60 + (int)26.4 = 86. A null car
        /// returns null, and a type matching none of the three keeps zero stats.
        /// </summary>
        public static CarProps carPropsOf(Car car)
        {
            if (car == null)
            {
                return null; 
            }
            
            float speed = 0;
            if (car.type.Contains("TRUCK"))
            {
                speed = SPEED_SLOW;
                if (car.level > 1)
                {
                    speed += speed * TRUCK_SPEED_UPGRADE_MULTIPLIER * (car.level - 1);
                }
            }
            else if (car.type.Contains("BUGGY"))
            {
                speed = SPEED_MEDIUM;
                if (car.level > 1)
                {
                    speed += speed * BUGGY_SPEED_UPGRADE_MULTIPLIER * (car.level - 1);
                }
            }
            else if (car.type.Contains("RACECAR"))
            {
                speed = SPEED_FAST;
                if (car.level > 1)
                {
                    speed += speed * RACECAR_SPEED_UPGRADE_MULTIPLIER * (car.level - 1);
                }
            }
            
            // Any type containing D_ is a delivery car; every other type takes the destroy branch.
            bool delivery = car.type.Contains("D_");
            int capacity = 0;
            int damage = 0;
            if (car.type.Contains("TRUCK"))
            {
                capacity = CAPACITY_HIGH;
                damage = DAMAGE_HIGH;
                if (car.level > 1)
                {
                    capacity += (int) (capacity * TRUCK_CAPACITY_UPGRADE_MULTIPLIER * (car.level - 1));
                }
                if (car.level > 1)
                {
                    damage += (int) (damage * TRUCK_DAMAGE_UPGRADE_MULTIPLIER * (car.level - 1));
                }
            }
            else if (car.type.Contains("BUGGY"))
            {
                capacity = CAPACITY_MEDIUM;
                damage = DAMAGE_MEDIUM;
                if (car.level > 1)
                {
                    capacity += (int) (capacity * BUGGY_CAPACITY_UPGRADE_MULTIPLIER * (car.level - 1));
                }
                if (car.level > 1)
                {
                    damage += (int) (damage * BUGGY_DAMAGE_UPGRADE_MULTIPLIER * (car.level - 1));
                }
            }
            else if (car.type.Contains("RACECAR"))
            {
                capacity = CAPACITY_LOW;
                damage = DAMAGE_LOW;
                if (car.level > 1)
                {
                    capacity += (int) (capacity * RACECAR_CAPACITY_UPGRADE_MULTIPLIER * (car.level - 1));
                }
                if (car.level > 1)
                {
                    damage += (int) (damage * RACECAR_DAMAGE_UPGRADE_MULTIPLIER * (car.level - 1));
                }
            }

            // The last character of the type must be a digit or int.Parse throws; rounds are twice
            // that digit, so a _3 car gets 6.
            int roundsPerTrip = int.Parse(car.type[car.type.Length - 1] + "") * 2;
            
            // Delivery cars carry capacity and the others carry damage as attack, each leaving the
            // other stat unset.
            if (delivery)
            {
                return new CarProps() {delivery = true, capacity = capacity, speed = speed, roundsPerTrip = roundsPerTrip};
            }
            else
            {
                return new CarProps()
                {
                    delivery = false, destroy = true, speed = speed, attack = damage, roundsPerTrip = roundsPerTrip
                };
            }
        }

        /// <summary>
        /// At level 2 the first box yields the level-1 car and every later box the level-2 car,
        /// tracked by spawned2LevelBoxes. Other levels get a random unlocked car.
        /// </summary>
        public static BoxLoot getBoxLoot()
        {
            if (PlayerPreferences.getCurrentLevel() == 2) 
            {
                if (spawned2LevelBoxes == 0)
                {
                    spawned2LevelBoxes++;
                    return new BoxLoot(new Car(carLevelUnlockMapping[1], 1));
                }
                else
                {
                    spawned2LevelBoxes++;
                    return new BoxLoot(new Car(carLevelUnlockMapping[2], 1));
                }
            }
            
            return new BoxLoot(randomUnlockedCar());
        }

        public static GameObject getCarModelOf(Car car)
        {
            return ResourcesManager.carModelPrefabOf(car.type);
        }

        /// <summary>
        /// Returns null for levels with no entry, such as 3, 5 or any level above 19.
        /// </summary>
        public static Car carUnlockedAt(int level)
        {
            if (carLevelUnlockMapping.ContainsKey(level))
            {
                return new Car(carLevelUnlockMapping[level], 1);
            }

            return null;
        }

        public static string descriptionOf(Car car)
        {
            return "-";
        }

        void Awake()
        {
            instance = this;
        }
    }
}
