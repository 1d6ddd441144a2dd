/*
 * Tests pin two Utils behaviours: SetLeaflet splits a colour-and-count string into goals, and
 * UpdateCreature copies server state onto a local creature and counts its knapsack jewels against
 * leaflet goals. State is rebuilt for each call, so every check starts from uncompleted goals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WorldServerLibrary.Model;
using Xunit;

namespace ZalveZa.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void SetLeafletTurnsEachColourAndCountIntoAGoal()
        {
            Utils utils = new Utils();
            utils.SetLeaflet(new Creature(), " ");
            // A blank string is expected to yield no goals.
            Assert.Empty(utils.GoalsList);

            utils.SetLeaflet(new Creature(), "Red 2 Blue 1 White 3");
            // Pairs keep their order, so "Red 2" becomes colour Red with request 2.
            Assert.Equal(new[] { "Red 2", "Blue 1", "White 3" }, utils.GoalsList.Select(g => g.Color + " " + g.NumRequest));
        }

        // A fresh state each cycle, as the server sends it: two leaflets that both ask for Red.
        private static IList<Thing> State()
        {
            Creature creature = new Creature { Name = "1", Fuel = 700 };
            Leaflet first = new Leaflet(), second = new Leaflet();
            first.GoalsList.Add(new Goal { Color = "Red", NumRequest = 1 });
            second.GoalsList.Add(new Goal { Color = "Red", NumRequest = 1 });
            second.GoalsList.Add(new Goal { Color = "Blue", NumRequest = 1 });
            creature.LeafletList.Add(first);
            creature.LeafletList.Add(second);
            return new List<Thing> { creature };
        }

        private static Thing Jewel(String color)
        {
            return new Thing { CategoryId = 3, Material = new Material { Color = color } };
        }

        [Fact]
        public void UpdateCreatureCountsTheKnapsackIntoGoalsAcrossLeaflets()
        {
            Utils utils = new Utils();
            Creature oss = new Creature();
            oss.knapsack.Add(Jewel("Red"));
            // One Red fills only the first leaflet's goal, so the result is false, and fuel 700
            // comes from the state's creature.
            Assert.False(utils.UpdateCreature(oss, State()));
            Assert.Equal(700, oss.Fuel);

            oss.knapsack.Add(Jewel("Red"));
            Assert.False(utils.UpdateCreature(oss, State()));
            // A second Red goes to the second leaflet's Red goal.
            Assert.True(oss.LeafletList[1].GoalsList[0].completed);

            oss.knapsack.Add(Jewel("Blue"));
            // Blue completes the last goal, so the result is true.
            Assert.True(utils.UpdateCreature(oss, State()));
        }
    }
}
