/*
 * Carries a seen thing's colour word, as the state reply gives it.
 */
using System;

namespace WorldServerLibrary.Model
{
    public class Material
    {
        public String Color { get; set; }
    }
}
