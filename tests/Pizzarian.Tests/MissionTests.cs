using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Pizzarian.disp;
using Pizzarian.util;
using Xunit;

namespace Pizzarian.Tests
{
    // A mission started as PizzariaMenu.LaunchMission starts one, then played through the game's own update.
    [Collection("Game")]
    public class MissionTests
    {
        readonly GameFixture fixture;
        public MissionTests(GameFixture f) { fixture = f; }

        // a new game (as the title menu makes one) sends one pizza to Europa, the nearest moon on the
        // start date; hands back the mission once its traffic stage is under way
        Mission StartMission(int popularity)
        {
            fixture.Do(() =>
            {
                DialogHandler.CloseAll();
                DialogHandler.TutorialClear();
                DataStore.LoadGameData();
                DataStore.ResetGameData();
                DataStore.Stardate = TheGame.GAMESTARTDATE;
                DataStore.SetPopularity(popularity);
                Item pizza = DataStore.GetItemByID(1).Copy();
                pizza.Count = 1;
                DataStore.GetVehicleByID(0).PlaceItemInBay(pizza, 0);
                TheGame.RequestMissionStart(new[] { 1 }, new[] { 1 }, 0);
            });
            Mission mission = null;
            // The assignment inside the condition keeps the last mission seen, so the one returned
            // is the one that met the check. The step cap is 1200.
            Assert.True(fixture.StepUntil(() => (mission = fixture.Level.CurrentMission) != null && mission.IsInTransit && !mission.IsWaiting, 1200), "traffic stage");
            return mission;
        }

        // aborts the mission as the pause menu does, lets the level tally it, and goes back to the map
        void EndMission()
        {
            fixture.Do(() => fixture.Level.EndMission());
            Assert.True(fixture.StepUntil(() => fixture.Level.CurrentMission == null, 3000), "tally");
            fixture.Do(() => { DialogHandler.CloseAll(); TheGame.RequestLevelLoad("Map"); });
            // Waits until the transition has ended and is not faded out, so the next test starts
            // on a map that is showing.
            Assert.True(fixture.StepUntil(() => fixture.Level.Name == "Map" && !Overlay.IsTransitioning && !Overlay.TransitionedOut, 600), "map");
        }

        [Fact]
        public void PizzaThrownAtAHouseIsDelivered()
        {
            Mission mission = StartMission(TheGame.GAMESTARTPOPULARITY);
            Assert.True(fixture.StepUntil(() => !mission.IsInTransit && !mission.IsWaiting, 3000), "delivery stage");

            Actor house = null;
            fixture.Do(() => house = fixture.Level.GetActorsInArea(new Rectangle(Point.Zero, fixture.Level.DisplaySize)).Single(a => a.Name == "Delivery"));
            // The house must be at least 32 below the viewport top before the throw, so the pizza
            // lands on a house that is on screen.
            Assert.True(fixture.StepUntil(() => house.Worldprint.Top > Camera.Viewport.Top + 32, 1200), "house in view");
            Assert.Equal(0, mission.PizzasDelivered);

            fixture.Do(() =>
            {
                Actor ship = fixture.Level.Player;      // just below the house
                // Lines up the centres on X and puts the ship's top 2 below the house's bottom.
                // For example, house bottom 100 and ship top 140 give a Y shift of -38, so the top
                // ends at 102.
                ship.Position += new Point(house.Worldprint.Center.X - ship.Worldprint.Center.X, house.Worldprint.Bottom + 2 - ship.Worldprint.Top);
                ship.LaunchItem();                      // what the launch key does (TheGame.Update)
            });
            // The pizza gets only 60 steps to land.
            Assert.True(fixture.StepUntil(() => mission.PizzasDelivered == 1, 60), "delivered");

            EndMission();
        }

        [Fact]
        public void CompetitorBattleOnHorizonRuns()
        {
            Mission mission = StartMission(12000);      // the competitor's second form

            // what the level does when Mission.NextMoon picks a battle (it picks one at random)
            fixture.Do(() =>
            {
                BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
                // GetField returns null when a field is renamed, and SetValue on null then throws,
                // so these names must match the private fields.
                typeof(Mission).GetField("battle", hidden).SetValue(mission, true);
                typeof(Mission).GetField("intransit", hidden).SetValue(mission, false);
                FieldInfo state = typeof(Level).GetField("missionstate", hidden);
                // The value is parsed by name against the field's own enum type. Enum.Parse throws
                // if "StartBattle" is no longer a member.
                state.SetValue(fixture.Level, Enum.Parse(state.FieldType, "StartBattle"));
                fixture.Level.GenerateBattle(DataStore.GetPopularity());
            });
            Assert.True(fixture.StepUntil(() => !mission.IsWaiting, 600), "battle begins");
            // Lets the battle run for 300 steps before its state is checked.
            fixture.Step(300);

            fixture.Do(() =>
            {
                Assert.Equal("Horizon", fixture.Level.Name);
                Assert.True(mission.IsInBattle);
                Assert.Equal("Enemy", fixture.Level.GetActor(6).Name);
            });

            EndMission();
        }
    }
}
