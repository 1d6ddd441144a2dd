/*
 * Runs a ClarionAgent through one cognitive cycle on hand-built views and checks the action it
 * hands on and the target data it keeps. Choose wires both events, limits the agent to a single
 * cycle and blocks until the action event fires. The test builds a new agent for each case, with
 * Agent setting its fuel and Seen placing each thing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using WorldServerAgent;
using WorldServerLibrary.Model;
using Xunit;

namespace ZalveZa.Tests
{
    public class AgentTests
    {
        // Runs one cognitive cycle of a new agent on the view and returns the action it hands on.
        private static ClarionAgentActionType Choose(ClarionAgent agent, params Thing[] view)
        {
            // The action handler sets done. The wait gives up after ten seconds and fails the test
            // rather than hanging.
            ClarionAgentActionType chosen = ClarionAgentActionType.DO_NOTHING;
            ManualResetEventSlim done = new ManualResetEventSlim();
            agent.MaxNumberOfCognitiveCycles = 1;
            agent.OnNewVisualSensorialInformation += () => view;
            agent.OnNewExternalActionSelected += action => { chosen = action; done.Set(); };
            agent.Run();
            Assert.True(done.Wait(10000), "no action was chosen");
            return chosen;
        }

        private static ClarionAgent Agent(double fuel)
        {
            ClarionAgent agent = new ClarionAgent();
            agent.Creature.Fuel = fuel;
            return agent;
        }

        private static Thing Seen(int category, double distance)
        {
            // Places the thing at x = 100 + distance, y = 50; the test uses category 3 for jewels,
            // 21 for food and 1 for a brick.
            return new Thing { Name = "Thing_" + category + "_" + distance, CategoryId = category, X1 = 100 + distance, Y1 = 50, DistanceToCreature = distance };
        }

        [Fact]
        public void ChoosesTheActionForEachView()
        {
            Thing nearJewel = Seen(3, 60.8), farJewel = Seen(3, 120), food = Seen(21, 100);

            ClarionAgent agent = Agent(1000);
            // The nearest jewel wins though it comes last. The expected values turn its X1 of
            // 160.8 and distance of 60.8 into 160 and 60, with Y1 50.
            Assert.Equal(ClarionAgentActionType.GO_TO_JEWEL, Choose(agent, farJewel, food, nearJewel));
            Assert.Equal(new double[] { 160, 50, 60, 0 }, agent.param);

            Thing inReach = Seen(3, 20);
            agent = Agent(1000);
            Assert.Equal(ClarionAgentActionType.SACK_IT, Choose(agent, farJewel, inReach));
            Assert.Same(inReach, agent.SackItItem);

            agent = Agent(400);
            // With fuel at 400, the food at X1 200 and distance 100 is chosen over a nearer jewel.
            Assert.Equal(ClarionAgentActionType.GO_TO_FOOD, Choose(agent, nearJewel, food));
            Assert.Equal(new double[] { 200, 50, 100, 0 }, agent.param_food);
            Assert.Equal(food.Name, agent.foodName);

            // With full fuel, rotation is expected for food 20 away beside a jewel, for a jewel in
            // reach beside a brick 35 away, and for an empty view.
            Assert.Equal(ClarionAgentActionType.ROTATE_CLOCKWISE, Choose(Agent(1000), Seen(21, 20), nearJewel));
            Assert.Equal(ClarionAgentActionType.ROTATE_CLOCKWISE, Choose(Agent(1000), inReach, Seen(1, 35)));
            Assert.Equal(ClarionAgentActionType.ROTATE_CLOCKWISE, Choose(Agent(1000)));
        }
    }
}
