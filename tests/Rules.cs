/*
 * Checks the rules the played jobs rest on: stored garage state surviving a restart, generated
 * level size and spacing, progress and gold multipliers, and gold formatting. It also covers
 * spending limits, car properties by type, tier and level, and the LevelSpawner target searches
 * together with the pile-collected event. Most tests call these classes directly; three of them
 * start a scene through Game so that stored preferences or spawned objects exist.
 */
using System.Linq;
using data;
using DefaultNamespace;
using Dig;
using Model;
using UnibusEvent;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The rules the jobs rest on.</summary>
    public class Rules
    {
        [Fact]
        public void anUpgradeAndAnUnlockAreStillThereAfterARestart()
        {
            // 700 pays the 50 upgrade of slot 0 and the 600 unlock of slot 2, leaving 50.
            var scene = Game.start(gold: 700);
            scene.garage(0);
            scene.garage(2);

            // The restarted scene is built from stored state, so three unlocked slots give three
            // dispatch buttons.
            scene = Game.restart();

            Assert.Equal(2, GarageState.get().slots[0].car.level);
            Assert.Equal(3, GarageState.get().unlockedSlotsCount());
            Assert.Equal("garage 0: D_BUGGY_1 level 2, price 120", scene.line("garage 0"));
            Assert.Equal("garage 2: empty", scene.line("garage 2"));
            Assert.Equal(3, scene.dispatchButtonCount);
        }

        [Fact]
        public void levelsGrowAndCountEveryCubeOfTheirGroups()
        {
            var first = LevelBuilder.generateFor(1);
            // Level 1 is a single group of 108 cubes.
            Assert.Equal(108, first.cubeCount);
            Assert.Single(first.groups);

            for (int level = 1; level < 20; level++)
            {
                var levelData = LevelBuilder.generateFor(level);
                var next = LevelBuilder.generateFor(level + 1);
                Assert.Equal(levelData.groups.Sum(g => g.getCubeCount()), levelData.cubeCount);
                Assert.True(next.cubeCount >= levelData.cubeCount && next.cubeSize >= levelData.cubeSize);
                foreach (var group in levelData.groups)
                {
                    // A group's half width in world units is its radius in cubes times the cube
                    // size.
                    float halfWidth = group.radius * levelData.cubeSize;
                    // Clear of the garage's cars at x = 0 and of every other group.
                    Assert.True(group.position.x - halfWidth > 3f);
                    // Centres farther apart than twice the half width mean two groups do not
                    // overlap.
                    Assert.All(levelData.groups.Where(other => other != group),
                        other => Assert.True(Vector3.Distance(group.position, other.position) > 2 * halfWidth));
                }
            }
            Assert.True(LevelBuilder.generateFor(20).groups.Count > first.groups.Count);
        }

        [Fact]
        public void progressCountsTheLevelsStagesAndGoldGrowsWithTheLevel()
        {
            // progressFor reaches 1 after three stages on level 1 and stays at 1 for a fourth;
            // level 2 needs more than three stages.
            Assert.Equal(0f, LevelCalculator.progressFor(0, 1));
            Assert.Equal(1f, LevelCalculator.progressFor(3, 1));
            Assert.Equal(1f, LevelCalculator.progressFor(4, 1));
            Assert.True(LevelCalculator.progressFor(3, 2) < 0.999f);

            // Gold per cube is the product of the two multipliers. It is 1 on level 1, matching
            // the one gold per cube seen in play.
            float gold(int level) => LevelCalculator.goldMultiplierFor(level) * LevelCalculator.secondaryGoldMultiplierFor(level);
            Assert.Equal(1f, gold(1));
            Assert.True(gold(2) > gold(1) && gold(10) > gold(9));
        }

        [Fact]
        public void goldIsShortenedPastAThousand()
        {
            // Below a thousand the number is printed as is; 1500 becomes 1.5K and 2,500,000
            // becomes 2.5M.
            Assert.Equal("999", Utils.goldStringOf(999));
            Assert.Equal("1.5K", Utils.goldStringOf(1500));
            Assert.Equal("2.5M", Utils.goldStringOf(2500000));
        }

        [Fact]
        public void goldCannotBeSpentBelowZero()
        {
            Game.start(gold: 30);

            // A refused spend returns false and leaves the balance as it was. canBuyFor accepts a
            // price exactly equal to the balance.
            Assert.False(PlayerPreferences.decrementGoldBalanceBy(50));
            Assert.Equal(30, PlayerPreferences.getGoldBalance());
            Assert.True(PlayerPreferences.canBuyFor(new Price(30, 0)));
            Assert.False(PlayerPreferences.canBuyFor(new Price(31, 0)));
        }

        [Fact]
        public void carsFollowTheirTypeTierAndLevel()
        {
            var truck = new Car(CarBuilder.CAR_D_TRUCK_1, 2).props();
            Assert.True(truck.delivery && !truck.destroy);
            Assert.Equal(83, truck.capacity);
            Assert.Equal(2, truck.roundsPerTrip);

            var racecar = new Car(CarBuilder.CAR_A_RACECAR_3, 1).props();
            Assert.True(racecar.destroy && !racecar.delivery);
            Assert.Equal(20, racecar.attack);
            Assert.Equal(6, racecar.roundsPerTrip);

            // Compared to three decimal places.
            Assert.Equal(12f, new Car(CarBuilder.CAR_A_BUGGY_1, 3).props().speed, 3);
            Assert.Equal(1152, CarBuilder.upgradePriceOf(new Car(CarBuilder.CAR_D_TRUCK_2, 3)).gold);
        }

        [Fact]
        public void targetSearchesSkipEmptiedPilesAndFallenGroupsAndAnswerNullWhenNoneIsLeft()
        {
            var scene = Game.start(level: 3);
            var groups = Object.FindObjectsOfType<DigCubeGroup>();
            Assert.Equal(2, groups.Length);
            // The random search leaves out the group passed to it and so answers the other one.
            // The closest search from group 0's own position still answers group 0.
            Assert.Same(groups[1], LevelSpawner.randomActiveDigCubeGroup(groups[0]));
            Assert.Same(groups[0], LevelSpawner.closestActiveDigCubeGroupFrom(groups[0].transform.position, groups[0]));

            // Destroying more cubes than the group holds fells all of group 0. The random search
            // excluding group 1 then finds nothing, and the closest search passes over group 0.
            groups[0].destroyRandomDigCubes(1000);
            Assert.Null(LevelSpawner.randomActiveDigCubeGroup(groups[1]));
            Assert.Same(groups[1], LevelSpawner.closestActiveDigCubeGroupFrom(groups[0].transform.position, null));
            scene.wait(1);

            int collected = 0;
            System.Action<EntirePileCollected> count = message => collected++;
            // Counts each EntirePileCollected message raised while the piles are emptied.
            Unibus.Subscribe(count);
            var piles = groups[0].getDigPiles();
            var last = piles[piles.Count - 1];
            // Empties every pile but the last, so the searches can only answer that one.
            foreach (var pile in piles.Take(piles.Count - 1)) pile.decrementBy(pile.cubeCount);
            Assert.Same(last, LevelSpawner.randomActiveDigPile(null));
            Assert.Same(last, LevelSpawner.closestActiveDigPileFrom(piles[0].transform.position, piles[0]));
            Assert.Null(LevelSpawner.randomActiveDigPile(last));

            // decrementBy returns how many cubes it removed, here all 3 asked for.
            Assert.Equal(3, last.decrementBy(3));
            last.decrementBy(last.cubeCount);
            Unibus.Unsubscribe(count);
            // One event is counted per emptied pile, the last included.
            Assert.Equal(piles.Count, collected);
            Assert.Null(LevelSpawner.randomActiveDigPile(null));
            Assert.Null(LevelSpawner.closestActiveDigPileFrom(Vector3.zero, null));
        }
    }
}
