/*
 * Holds one goal: a color with request and stack counts, plus a completion flag that starts false.
 */
using System;

namespace WorldServerLibrary.Model
{
    public class Goal
    {
        public Goal()
        {
            completed = false;
        }
        public bool completed { get; set; }
        public String Color { get; set; }
        public int NumRequest { get; set; }
        public int NumStack { get; set; }
    }
}
