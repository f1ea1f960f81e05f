/*
 * Drives the example's scene through the Game helper the way a player would: tapping dispatch
 * buttons, pressing and dragging garage slots, waiting simulated seconds or running whole trips.
 * After each step it reads the rendered screen back with line and sum. Every test starts its own
 * scene, sometimes with gold, a level or completed stages preset. Assertions check both the screen
 * text and PlayerPreferences, so what is shown and what is stored must agree. Later steps often
 * depend on earlier ones in the same scene; for example, two attack trips turn all cubes into
 * piles before a delivery car has anything to carry.
 */
using System;
using System.IO;
using data;
using DefaultNamespace;
using Model;
using UnibusEvent;
using Xunit;

namespace Tests
{
    /// <summary>Each job played through the example's scene, as the player would.</summary>
    public class Play
    {
        [Fact]
        public void startsOnLevelOneWithTheTwoStartingCarsParkedAndTheOtherSlotsLocked()
        {
            // With no arguments the scene opens on level 1 with no gold and no boost. line returns
            // the screen line that starts with the given text.
            var scene = Game.start();

            Assert.StartsWith("LEVEL 1 | gold 0 | boost off | progress 0.00", scene.line("LEVEL"));
            Assert.Equal("showing: DestroyCubesHint", scene.line("showing"));
            Assert.Equal("dispatch 0: D_BUGGY_1 level 1 ready", scene.line("dispatch 0"));
            Assert.Equal("dispatch 1: A_BUGGY_1 level 1 ready", scene.line("dispatch 1"));
            Assert.Equal(2, scene.dispatchButtonCount);
            Assert.Equal("garage 0: D_BUGGY_1 level 1, price 50", scene.line("garage 0"));
            // Every slot from 2 to 6 shows 600 here; the unlock test shows the price of the next
            // locked slot rising once one is bought.
            for (int i = 2; i < 7; i++) Assert.Equal("garage " + i + ": locked, price 600", scene.line("garage " + i));
            // sum totals the numbers on the line with the given prefix, so all cube groups
            // together must hold the level's full cube count.
            Assert.Equal(LevelBuilder.generateFor(1).cubeCount, scene.sum("cube groups: "));
        }

        [Fact]
        public void anAttackCarBombsItsGroupRoundAfterRoundUntilItFallsIntoPiles()
        {
            var scene = Game.start();
            int cubes = scene.sum("cube groups: ");

            // Tapping a ready car sends it out, and the start hint clears once a car is busy.
            scene.tap(1);
            Assert.Equal("dispatch 1: A_BUGGY_1 level 1 busy", scene.line("dispatch 1"));
            Assert.Equal("showing: -", scene.line("showing"));
            scene.wait(1);
            // A tap on a car that is already out is ignored, and the car stays busy.
            scene.tap(1);
            Assert.Equal("dispatch 1: A_BUGGY_1 level 1 busy", scene.line("dispatch 1"));
            // About four seconds in all is enough for one buggy trip to end and the car to be
            // ready again.
            scene.wait(3);
            Assert.Equal("dispatch 1: A_BUGGY_1 level 1 ready", scene.line("dispatch 1"));
            // A buggy bombs twice a trip, 40 cubes a bomb.
            Assert.Equal(cubes - 80, scene.sum("cube groups: "));

            // Level 1 has 108 cubes, so 108 - 80 = 28 remain for this trip. After it no cubes are
            // left, and every destroyed cube now lies in some pile.
            scene.trip(1);
            Assert.Equal(0, scene.sum("cube groups: "));
            Assert.Equal(cubes, scene.sum("piles: "));
            // Once only piles remain, the hint switches to prompting a dispatch.
            Assert.Equal("showing: DispatchCarHint", scene.line("showing"));
            // An attack trip with nothing left to bomb leaves the pile total unchanged.
            scene.trip(1);
            Assert.Equal(cubes, scene.sum("piles: "));
        }

        [Fact]
        public void aDeliveryCarCarriesThePilesHomeForGoldAndTheLastDeliveryLoadsTheNextStage()
        {
            var scene = Game.start();
            // With no piles yet, a delivery car has nothing to collect and stays ready.
            scene.tap(0);
            Assert.Equal("dispatch 0: D_BUGGY_1 level 1 ready", scene.line("dispatch 0"));
            scene.trip(1);
            scene.trip(1);
            int cubes = scene.sum("piles: ");

            scene.tap(0);
            Assert.Equal("showing: -", scene.line("showing"));
            // Four seconds in, part of the piles has been carried home but not all of it. At level
            // 1 each delivered cube pays one gold, so the balance equals the delivered count.
            scene.wait(4);
            int delivered = cubes - scene.sum("piles: ");
            Assert.InRange(delivered, 1, cubes - 1);
            Assert.Equal(delivered, PlayerPreferences.getGoldBalance());
            Assert.Contains("gold " + delivered + " ", scene.line("LEVEL"));
            // The delivered label climbs one percent every 0.3 s up to its target, and stops there.
            int shown() => int.Parse(scene.line("LEVEL").Split("delivered ")[1].TrimEnd('%'));
            int before = shown();
            scene.wait(3);
            // Three seconds at one percent per 0.3 s is 10 steps; the range allows for where the
            // label stood inside its current step.
            Assert.InRange(shown() - before, 9, 10);
            scene.wait(30);
            // The target is the whole percent delivered, e.g. 54 of 108 cubes gives 54 * 100 / 108
            // = 50.
            Assert.Equal(delivered * 100 / cubes, shown());

            // The rest of the piles is delivered, so gold reaches 108. Progress moves to one of
            // three stages, and a fresh 108-cube stage is loaded.
            scene.trip(0);
            Assert.Equal(cubes, PlayerPreferences.getGoldBalance());
            Assert.StartsWith("LEVEL 1 | gold 108 | boost off | progress 0.33", scene.line("LEVEL"));
            Assert.Equal(LevelBuilder.generateFor(1).cubeCount, scene.sum("cube groups: "));
            Assert.Equal("dispatch 0: D_BUGGY_1 level 1 ready", scene.line("dispatch 0"));
        }

        [Fact]
        public void theGarageHidesWhileACarIsOutSoAPressCannotLoseTheCubesItCarries()
        {
            // 600 is exactly the price of a locked slot, so a press that got through would unlock
            // one.
            var scene = Game.start(gold: 600);
            scene.trip(1);
            scene.trip(1);
            scene.tap(0);
            scene.wait(1.5f);
            Assert.Equal("garage: hidden", scene.line("garage"));

            // Slot 2 stays locked and no gold is spent. The final balance is the 600 given plus
            // the 108 delivered.
            scene.garage(2);
            scene.wait(2.5f);
            Assert.Equal("garage 2: locked, price 600", scene.line("garage 2"));
            scene.trip(0);

            Assert.StartsWith("LEVEL 1 | gold 708 | boost off | progress 0.33", scene.line("LEVEL"));
        }

        [Fact]
        public void finishingTheLastStageLevelsUpAndReportsItToGameCenter()
        {
            // With two stages already done on level 1, clearing one more finishes the level.
            var scene = Game.start(completedStages: 2);
            var log = new StringWriter();
            var console = Console.Out;
            // Console output is captured so the Game Center report can be checked. The finally
            // block restores it even if clearing throws, so later tests still write to the real
            // console.
            Console.SetOut(log);
            try
            {
                scene.clearStage();
            }
            finally
            {
                Console.SetOut(console);
            }

            // The 108 gold earned on the cleared stage carries over into level 2.
            Assert.StartsWith("LEVEL 2 | gold 108 | boost off | progress 0.00", scene.line("LEVEL"));
            Assert.Equal(2, PlayerPreferences.getCurrentLevel());
            Assert.Contains("Game Center: score 2 reported", log.ToString());
            Assert.Equal(LevelBuilder.generateFor(2).cubeCount, scene.sum("cube groups: "));
        }

        [Fact]
        public void aGiftBoxCubeOnLevelTwoShowsTheGiftPopupAndIsCounted()
        {
            var scene = Game.start(level: 2);
            Assert.Equal("showing: -", scene.line("showing"));

            while (scene.line("showing") == "showing: -") scene.trip(1);

            Assert.Equal("showing: NewGiftPopup", scene.line("showing"));
            Assert.Equal(1, PlayerPreferences.getBoxCount());
        }

        [Fact]
        public void aGarageSlotUpgradesItsCarOnlyWhenItsPriceCanBePaid()
        {
            // 49 is one short of the 50 upgrade price, so this press is refused and no gold is
            // taken.
            var scene = Game.start(gold: 49);
            scene.garage(0);
            Assert.Equal("garage 0: D_BUGGY_1 level 1, price 50", scene.line("garage 0"));
            Assert.Equal(49, PlayerPreferences.getGoldBalance());

            // 49 + 11 = 60; paying 50 leaves 10, and the upgraded car's next price is 120.
            PlayerPreferences.incrementGoldBalanceBy(11);
            scene.garage(0);

            Assert.Equal("garage 0: D_BUGGY_1 level 2, price 120", scene.line("garage 0"));
            // The dispatch button reflects the new level right away.
            Assert.Equal("dispatch 0: D_BUGGY_1 level 2 ready", scene.line("dispatch 0"));
            Assert.Contains("gold 10 ", scene.line("LEVEL"));
            Assert.Equal(2, PlayerPreferences.getGarageState().slots[0].car.level);
        }

        [Fact]
        public void aLockedSlotUnlocksForItsPriceAndTheNextOneCostsMore()
        {
            // 1000 - 600 leaves 400 after unlocking slot 2. Slot 3 then costs 3.6K, which 400
            // cannot pay, so the next press changes nothing.
            var scene = Game.start(gold: 1000);
            scene.garage(2);

            Assert.Equal("garage 2: empty", scene.line("garage 2"));
            Assert.Equal("garage 3: locked, price 3.6K", scene.line("garage 3"));
            Assert.Equal(400, PlayerPreferences.getGoldBalance());
            Assert.False(PlayerPreferences.getGarageState().slots[2].isLocked);

            scene.garage(3);
            Assert.Equal("garage 3: locked, price 3.6K", scene.line("garage 3"));
            Assert.Equal(400, PlayerPreferences.getGoldBalance());
        }

        [Fact]
        public void draggingACarOntoAnUnlockedSlotMovesItThereAndTheDispatchButtonsFollow()
        {
            var scene = Game.start(gold: 600);
            // Slot 2 is unlocked first so it can receive a car.
            scene.garage(2);

            // The dispatch buttons follow the slots: button 0 becomes empty and button 2 takes the
            // buggy.
            scene.drag(0, 2);

            Assert.Equal("garage 0: empty", scene.line("garage 0"));
            Assert.Equal("garage 2: D_BUGGY_1 level 1, price 50", scene.line("garage 2"));
            Assert.Equal("dispatch 0: empty", scene.line("dispatch 0"));
            Assert.Equal("dispatch 1: A_BUGGY_1 level 1 ready", scene.line("dispatch 1"));
            Assert.Equal("dispatch 2: D_BUGGY_1 level 1 ready", scene.line("dispatch 2"));
            Assert.Equal("D_BUGGY_1", PlayerPreferences.getGarageState().slots[2].car.type);
        }

        [Fact]
        public void aDragChangesNothingFromAnEmptySlotOntoALockedOneOrBackOntoItself()
        {
            var scene = Game.start(gold: 600);
            scene.garage(2);
            // Only the screen above the cube groups is compared, so the cube lines are left out of
            // the check.
            var screen = scene.show().Split("cube groups")[0];

            // Each of these drags must change nothing: slot 2 is empty, slot 3 is locked, and slot
            // 1 is dropped onto itself.
            scene.drag(2, 0);
            scene.drag(0, 3);
            scene.drag(1, 1);
            Assert.Equal(screen, scene.show().Split("cube groups")[0]);

            // A drag between two filled slots swaps their cars.
            scene.drag(0, 1);
            Assert.Equal("garage 0: A_BUGGY_1 level 1, price 50", scene.line("garage 0"));
            Assert.Equal("garage 1: D_BUGGY_1 level 1, price 50", scene.line("garage 1"));
        }

        [Fact]
        public void aGoldBoostDoublesTheGoldEarnedUntilItRunsOut()
        {
            var scene = Game.start();
            scene.trip(1);
            scene.trip(1);
            int cubes = scene.sum("piles: ");
            // Right after the boost starts, the level line shows 29 s left and X2.
            scene.boost();
            Assert.Contains("boost 29s X2", scene.line("LEVEL"));

            scene.trip(0);
            int delivered = cubes - scene.sum("piles: ");
            Assert.Equal(2 * delivered, PlayerPreferences.getGoldBalance());

            // Once the boost runs out, the remaining piles pay at the normal rate. E.g. 60
            // delivered under the boost gives 120, plus 108 - 60 = 48, for 168.
            scene.wait(30);
            Assert.Contains("boost off", scene.line("LEVEL"));
            scene.trip(0);
            Assert.Equal(2 * delivered + cubes - delivered, PlayerPreferences.getGoldBalance());
        }
    }
}
