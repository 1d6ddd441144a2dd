/*
 * Groups goals in a list the constructor creates empty, alongside goal-count and points values
 * stored as strings.
 */
using System;
using System.Collections.Generic;

namespace WorldServerLibrary.Model
{
    public class Leaflet
    {
        public Leaflet()
        {
            GoalsList = new List<Goal>();
        }
        public String NumGoals { get; set; }
        public String Points { get; set; }
        public List<Goal> GoalsList;
    }
}
