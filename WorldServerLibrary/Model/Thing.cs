/*
 * One parsed record of a creature's state reply: a thing the camera sees or, as the Creature
 * subclass, the creature itself.
 */
using System;

namespace WorldServerLibrary.Model
{
    public class Thing
    {
        public String Name { get; set; }
        public int CategoryId { get; set; }
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
        public double Pitch { get; set; }
        public double DistanceToCreature { get; set; }
        public Material Material { get; set; }
        public bool IsOccluded { get; set; }
    }
}
