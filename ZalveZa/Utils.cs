/*
 * Builds the world and tracks the creature's goal progress. StartWorld places four border bricks,
 * five jewels for each of six types and three food items at random spots. SetLeaflet parses
 * leaflet text of color and count pairs into GoalsList. UpdateCreature copies the latest server
 * state onto the agent's creature, credits knapsack items against the leaflet goals and returns
 * true when no goal remains incomplete.
 */
using System;
using System.Collections.Generic;
using WorldServerLibrary;
using WorldServerLibrary.Exceptions;
using WorldServerLibrary.Model;

namespace ZalveZa
{
    public class Utils
    {
        public enum ColorsType
        {
            Red,
            Green,
            Blue,
            Yellow,
            Magenta,
            White
        };

        public IList<Goal> GoalsList = new List<Goal>();
        /// <summary>
        /// StartWorld uses only the length of this array, six, to pick jewel types 0 to 5.
        /// </summary>
        public String[] ColorList = new String[]{"Red","Green","Blue","Yellow","Magenta","White"};

        public Utils() { }
        public Boolean StartWorld(WorldServerLibrary.WorldServer world)
        {
            try
            {
                if (world != null && (world.IsConnected == true))
                {
                    // Create limits for the world
                    world.NewBrick(4, 0, 0, 10, 600);
                    // Together the four bricks wall in an 800 by 600 area, each strip 10 units
                    // thick.
                    world.NewBrick(4, 0, 0, 800, 10);
                    world.NewBrick(4, 790, 0, 800, 600);
                    world.NewBrick(4, 0, 590, 800, 600);

                    // Seeded from the current millisecond, so only 1000 distinct layouts are
                    // possible.
                    Random r = new Random(DateTime.Now.Millisecond);
                    int randX = 0, randY = 0;
                    for (int j = 0; j < ColorList.Length; j++)
                    {
                        for (int i = 0; i < 5; i++)
                        {
                            // Next excludes its upper bound, so x is 70 to 739 and y 70 to 539,
                            // keeping items well inside the walls.
                            randX = r.Next(70, 740);
                            randY = r.Next(70, 540);
                            // Six types times five gives 30 jewels.
                            world.NewJewel(j, randX, randY);
                        }
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        randX = r.Next(70, 740);
                        randY = r.Next(70, 540);
                        world.NewFood(0, randX, randY);
                    }

                }
            }
            catch (WorldServerInvalidArgument exc)
            {
                Console.Out.WriteLine(String.Format("[ERROR] Invalid Argument: {0}\n", exc.Message));
                // Any failure returns false so the caller stops before starting the agent.
                return (false);
            }
            catch (WorldServerConnectionError exc)
            {
                Console.Out.WriteLine(String.Format("[ERROR] Is is not possible to connect to server: {0}\n", exc.Message));
                return (false);
            }
            catch (Exception exc)
            {
                Console.Out.WriteLine(String.Format("[ERROR] Unknown Error: {0}\n", exc.Message));
                return (false);
            }
            // Also true when the world is null or disconnected, in which case nothing was built.
            return (true);
        }



        public Boolean SetLeaflet(Creature creature, String leaflet = null)
        {
            if (!String.IsNullOrWhiteSpace(leaflet)) 
            {
                String[] words = leaflet.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < words.Length; i++)
                    if (words[i].Equals("Red") ||
                        words[i].Equals("Blue") ||
                        words[i].Equals("Green") ||
                        words[i].Equals("Magenta") ||
                        words[i].Equals("White") ||
                        words[i].Equals("Yellow") )
                    {
                        Goal goal = new Goal();
                        goal.Color = words[i];
                        // The word after a color is read as its count, e.g. "Red 2 Blue 1" gives
                        // goals Red/2 and Blue/1.
                        goal.NumRequest = Convert.ToInt32(words[i + 1]);
                        GoalsList.Add(goal);
                    }
            }

            Console.Out.WriteLine("\n The leaflet is: "+ leaflet );
            // Returns true in every case, including an empty leaflet.
            return (true);
        }




        public bool UpdateCreature(Creature creature, IList<Thing> objetos)
        {
            // The first thing in the list is taken to be the creature.
            Creature newCreature = objetos[0] as Creature;
            
            creature.CategoryId = newCreature.CategoryId;
            creature.Fuel = newCreature.Fuel;
            creature.HasLeaflet = newCreature.HasLeaflet;
            creature.index = newCreature.index;
            creature.IsOccluded = newCreature.IsOccluded;
            // The leaflet list now comes from the server object, and the goals counted below are
            // the ones in it.
            creature.LeafletList = newCreature.LeafletList;
            creature.Material = newCreature.Material;
            creature.MotorSystem = newCreature.MotorSystem;
            creature.Name = newCreature.Name;
            creature.NumberOfLeaflets = newCreature.NumberOfLeaflets;
            creature.Pitch = newCreature.Pitch;
            creature.Reward = newCreature.Reward;
            creature.Size = newCreature.Size;
            creature.Speed = newCreature.Speed;
            creature.Wheel = newCreature.Wheel;
            creature.X1 = newCreature.X1;
            creature.X2 = newCreature.X2;
            creature.Y1 = newCreature.Y1;
            creature.Y2 = newCreature.Y2; 

            // Each knapsack item credits at most one incomplete goal of matching color, the first
            // found across all leaflets; the two breaks stop the search after that match.
            foreach (Thing oneThing in creature.knapsack)
            {
                Boolean counted = false;
                foreach (Leaflet oneLeaflet in creature.LeafletList)
                {
                    foreach (Goal g in oneLeaflet.GoalsList)
                        if (!g.completed)
                            if (g.Color.Trim().Equals(oneThing.Material.Color.Trim()))
                        {
                            g.NumStack = g.NumStack + 1;
                            // A goal is complete once NumStack reaches NumRequest exactly; later
                            // items of that color then go to another leaflet's goal.
                            if (g.NumStack == g.NumRequest) {
                                g.completed = true;
                            }
                           counted = true;
                           break;
                        }
                    if (counted)
                        break;
                }
            }
            // Also true when there are no leaflets or no goals.
            Boolean flag = true;
            foreach (Leaflet oneLeaflet in creature.LeafletList)
                foreach (Goal g in oneLeaflet.GoalsList)
                    if (!g.completed)
                        flag = false;
            return flag;
        }
    }
}
