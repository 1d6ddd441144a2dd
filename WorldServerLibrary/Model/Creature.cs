using System;
using System.Collections.Generic;

namespace WorldServerLibrary.Model
{
    public class Creature : Thing
    {
        public Creature()
        {
            // Both lists start empty: the agent adds sacked things to the knapsack, and each
            // state reply brings a fresh leaflet list.
            knapsack = new List<Thing>();
            LeafletList = new List<Leaflet>();
        }
        public String LongName { get; set; }
        public double Fuel { get; set; }
        public double Speed { get; set; }
        public double Wheel { get; set; }
        public int MotorSystem { get; set; }
        public double Size { get; set; }
        public double Reward { get; set; }
        public int index { get; set; }
        public bool HasLeaflet { get; set; }
        public int NumberOfLeaflets { get; set; }
        public List<Leaflet> LeafletList;
        public List<Thing> knapsack;
    }
}
