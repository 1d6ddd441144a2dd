/*
 * Connects to a world server on localhost port 4011, creates one creature, has Utils build the
 * world and parse the leaflet, then starts a ClarionAgent and links it to the server through two
 * event handlers. The perception handler reads the creature's state from the server, keeps its
 * pitch in radians in prad and ends the run when all goals are met. The action handler turns each
 * action the agent picks into server commands, using that prad. Rotation and moving ahead
 * therefore depend on a perception call having set prad first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using WorldServerAgent;
using WorldServerLibrary;
using WorldServerLibrary.Exceptions;
using WorldServerLibrary.Model;

namespace ZalveZa
{
    class MainClass 
    {
        private ClarionAgent agent;
        private Utils utils;
        /// <summary>
        /// Creature heading in radians, wrapped into [-pi, pi] by the perception handler and read
        /// by the action handler.
        /// </summary>
        private double prad = 0.0;
        private WorldServerLibrary.WorldServer worldServer = null;
        private string creatureId = String.Empty;
        private string creatureName = String.Empty;
        /// <summary>
        /// Last non-empty reply from SendSackIt; an identical reply that comes again does not add
        /// the item to the knapsack a second time.
        /// </summary>
        private String lastSackReply = "";

        public MainClass()
        {
            Console.WriteLine("Clarion Demo V0.3");
            agent = new ClarionAgent();
            // The agent pulls perception through the first handler and hands its chosen action to
            // the second.
            agent.OnNewVisualSensorialInformation += new InputVisualSensorialInformationEventHandler(agent_OnNewVisualSensorialInformation);
            agent.OnNewExternalActionSelected += new OutputActionChunkEventHandler(agent_OnNewExternalActionSelected);
            utils = new Utils();
            try
            {
                worldServer = new WorldServerLibrary.WorldServer("localhost",4011);
                String result = worldServer.Connect();
                if (worldServer != null && (worldServer.IsConnected == true))
                {
                    Console.Out.WriteLine("[SUCCESS] " + result + "\n");
                    // The id and name the server returns become the agent creature's Name and
                    // LongName.
                    worldServer.NewCreature(400, 200, 0, out creatureId, out creatureName);
                    agent.Creature.Name = creatureId;
                    agent.Creature.LongName = creatureName;
                    Console.Out.WriteLine("Creature created ID: " + agent.Creature.Name + "Name: " + agent.Creature.LongName);
                    // If building the world fails, the constructor returns here and the agent
                    // never runs.
                    if (!utils.StartWorld(worldServer))
                        return;
                    // Camera, start and leaflet are only requested when the server returned a
                    // creature id; the leaflet text becomes goals in utils.GoalsList.
                    if (!String.IsNullOrWhiteSpace(creatureId))
                    {
                        worldServer.SendStartCamera(creatureId);
                        worldServer.SendStartCreature(creatureId);
                        String leaflet = worldServer.SendLeaflet();
                        utils.SetLeaflet(agent.Creature, leaflet);
                    }
                    agent.Run();
                    Console.Out.WriteLine("Running Simulation ...\n");
                }
            }
            catch (WorldServerInvalidArgument exc)
            {
                // Errors are only written to the console, with no retry.
                Console.Out.WriteLine(String.Format("[ERROR] Invalid Argument: {0}\n", exc.Message));
            }
            catch (WorldServerConnectionError exc)
            {
                Console.Out.WriteLine(String.Format("[ERROR] Is is not possible to connect to server: {0}\n", exc.Message));
            }
            catch (Exception exc)
            {
                Console.Out.WriteLine(String.Format("[ERROR] Unknown Error: {0}\n", exc.Message));
            }
        }


        public static void Main(String[] args)
        {
            // The constructor does all the work, so the program lives as long as the agent it
            // started.
            new MainClass();
        }

        private IList<Thing> agent_OnNewVisualSensorialInformation()
        {
            IList<Thing> objetos = null;
            if (worldServer != null && (worldServer.IsConnected == true))
            {
                // The state query uses creatureName, while every command below uses creatureId.
                objetos = worldServer.SendGetCreatureState(creatureName);
                // The first returned thing is taken as the creature; its pitch in degrees is
                // converted to radians and wrapped, e.g. 270 degrees gives 4.712, one subtraction
                // of 2pi gives -1.571.
                prad = (Math.PI / 180.0) * objetos.First().Pitch;
                while (prad > Math.PI)
                    prad -= (2.0 * Math.PI);
                while (prad < -Math.PI)
                    prad += (2.0 * Math.PI);
            }
            if (utils.UpdateCreature(agent.Creature, objetos)){
                Console.Out.WriteLine("GOALS COMPLETED !!!");
                Console.Out.WriteLine("--------------------------");
                Console.Out.WriteLine("THE GAME IS OVER !!!");
                Console.Out.WriteLine("--------------------------");
                // On completion the creature is sent to its own current position with both numeric
                // arguments at 0.0, then the agent is stopped.
                worldServer.SendSetGoTo(creatureId, 0.0, 0.0, agent.Creature.X1, agent.Creature.Y1);
                agent.Abort(false);
           }
            return objetos;
        }

        private void agent_OnNewExternalActionSelected(ClarionAgentActionType externalAction)
        {

            // Numbers formatted on this thread use the en-US decimal point.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            if (worldServer != null && (worldServer.IsConnected == true))
                switch (externalAction) 
                {
                    case ClarionAgentActionType.DO_NOTHING:
                        break;
                    case ClarionAgentActionType.ROTATE_CLOCKWISE:
                        // Turns by pi/1000 from the current heading and wraps, e.g. prad 3.1413
                        // gives 3.1444, above pi, so it becomes about -3.1388.
                        double angle =  prad + Math.PI / 1000.0;
                        while (angle > Math.PI)
                            angle -= (2.0 * Math.PI);
                        while (angle < -Math.PI)
                            angle += (2.0 * Math.PI);
                        // Both numeric arguments are 0.0 here, where GO_AHEAD sends 2.0.
                        worldServer.SendSetAngle(creatureId, 0.0, 0.0, angle);
                        break;
                    case ClarionAgentActionType.GO_AHEAD:
                        worldServer.SendSetAngle(creatureId, 2.0, 2.0, prad);
                        break;
                    case ClarionAgentActionType.GO_TO_JEWEL:
                        worldServer.SendSetGoTo(creatureId, 2.0, 2.0, agent.param[0], agent.param[1]);
                        break;
                    case ClarionAgentActionType.GO_TO_FOOD:
                        worldServer.SendSetGoTo(creatureId, 2.0, 2.0, agent.param_food[0], agent.param_food[1]);
                        // Eating is requested in the same step as moving, once the agent's third
                        // food value is below 25.0.
                        if (agent.param_food[2] < 25.0)
                            worldServer.SendEatIt(creatureId, agent.foodName);
                        break;
                    case ClarionAgentActionType.SACK_IT:
                        String received = worldServer.SendSackIt(creatureId, agent.SackItItem.Name);
                        if(received.Length > 0)
                        {
                            // A reply equal to the previous one is treated as already handled.
                            if (!received.Equals(lastSackReply))
                            {
                                // The name is trimmed before storing; UpdateCreature compares
                                // colors trimmed as well.
                                agent.SackItItem.Name = agent.SackItItem.Name.Trim();
                                agent.Creature.knapsack.Add(agent.SackItItem);
                                lastSackReply = received;
                            }

                            
                        }
                        break;

                 }

            
        }
    }
}
