// Stand-in for the Clarion cognitive library, which no package registry serves: only the
// members that ClarionAgent calls. An agent holds fixed rules; on each perception it asks every
// rule's support calculator for its support and chooses the action of the best supported rule.
using System;
using System.Collections.Generic;
using Clarion.Framework;
using Clarion.Framework.Core;
using Clarion.Framework.Templates;

namespace Clarion
{
    public static class World
    {
        public static Agent NewAgent(String name)
        {
            return new Agent();
        }

        public static DimensionValuePair NewDimensionValuePair(String dimension, object value)
        {
            return new DimensionValuePair(dimension, value);
        }

        public static ExternalActionChunk NewExternalActionChunk(String label)
        {
            return new ExternalActionChunk(label);
        }

        public static SensoryInformation NewSensoryInformation(Agent agent)
        {
            return new SensoryInformation();
        }
    }

    public static class AgentInitializer
    {
        public static T InitializeActionRule<T>(Agent agent, Func<T> factory, ExternalActionChunk action, SupportCalculator supportCalculator) where T : Rule
        {
            T rule = factory();
            rule.Action = action;
            rule.Support = supportCalculator;
            return rule;
        }
    }
}

namespace Clarion.Framework.Templates
{
    public delegate double SupportCalculator(ActivationCollection currentInput, Rule target);
}

namespace Clarion.Framework.Core
{
    public class Rule
    {
        public ExternalActionChunk Action;
        public SupportCalculator Support;
    }

    public class ActivationCollection
    {
        private List<KeyValuePair<DimensionValuePair, double>> activations = new List<KeyValuePair<DimensionValuePair, double>>();

        public void Add(DimensionValuePair pair, double activation)
        {
            activations.Add(new KeyValuePair<DimensionValuePair, double>(pair, activation));
        }

        public bool Contains(DimensionValuePair pair, double activation)
        {
            return activations.Contains(new KeyValuePair<DimensionValuePair, double>(pair, activation));
        }
    }
}

namespace Clarion.Framework
{
    public class DimensionValuePair
    {
        public readonly String Dimension;
        public readonly object Value;

        public DimensionValuePair(String dimension, object value)
        {
            Dimension = dimension;
            Value = value;
        }
    }

    public class ExternalActionChunk
    {
        public ExternalActionChunk(String label)
        {
            LabelAsIComparable = label;
        }

        public IComparable LabelAsIComparable { get; private set; }
    }

    public class SensoryInformation : ActivationCollection
    {
    }

    public class FixedRule : Rule
    {
        public static readonly Func<FixedRule> Factory = () => new FixedRule();
    }

    public class ActionCenteredSubsystem
    {
        public enum LevelSelectionMethods { FIXED }
        public enum LevelSelectionOptions { ALWAYS_COMPETE }

        /// <summary>
        /// Nothing in this stub reads these settings, so they change no choice; in the library they
        /// set how the action-centred subsystem picks among its rule levels and bottom level, and
        /// whether rules get refined.
        /// </summary>
        public class ACSParameters
        {
            public bool PERFORM_RER_REFINEMENT;
            public LevelSelectionMethods LEVEL_SELECTION_METHOD;
            public LevelSelectionOptions LEVEL_SELECTION_OPTION;
            public double FIXED_FR_LEVEL_SELECTION_MEASURE;
            public double FIXED_IRL_LEVEL_SELECTION_MEASURE;
            public double FIXED_BL_LEVEL_SELECTION_MEASURE;
            public double FIXED_RER_LEVEL_SELECTION_MEASURE;
        }

        public readonly ACSParameters Parameters = new ACSParameters();
    }

    public class AgentParameters
    {
        public readonly double MIN_ACTIVATION = 0.0;
        public readonly double MAX_ACTIVATION = 1.0;
    }

    public class Agent
    {
        public readonly AgentParameters Parameters = new AgentParameters();
        public readonly ActionCenteredSubsystem ACS = new ActionCenteredSubsystem();
        private List<Rule> rules = new List<Rule>();
        private ExternalActionChunk chosen;

        public void Commit(Rule rule)
        {
            rules.Add(rule);
        }

        /// <summary>
        /// Chooses the action of the rule with the highest support on this perception; the
        /// first committed wins a tie.
        /// </summary>
        public void Perceive(SensoryInformation perception)
        {
            Rule best = null;
            double bestSupport = Double.NegativeInfinity;
            foreach (Rule rule in rules)
            {
                double support = rule.Support(perception, rule);
                if (support > bestSupport)
                {
                    best = rule;
                    bestSupport = support;
                }
            }
            chosen = best == null ? null : best.Action;
        }

        /// <summary>
        /// The perception argument goes unused: this returns whatever the last Perceive chose, or
        /// null before any Perceive or when no rule was committed, whereas the library returns the
        /// action chosen for the perception passed.
        /// </summary>
        public ExternalActionChunk GetChosenExternalAction(SensoryInformation perception)
        {
            return chosen;
        }

        public void Die()
        {
            rules.Clear();
        }
    }
}
