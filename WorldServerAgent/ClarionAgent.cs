using System;
using System.Collections.Generic;
using System.Linq;
using WorldServerLibrary.Model;
using System.Threading;
using Clarion;
using Clarion.Framework;
using Clarion.Framework.Core;
using Clarion.Framework.Templates;
using WorldServerLibrary;

namespace WorldServerAgent
{
	/// <summary>
	/// Enum types to the available actions
	/// </summary>
    public enum ClarionAgentActionType
    {
        DO_NOTHING = 0,
        ROTATE_CLOCKWISE, // 1
        GO_AHEAD, // 2
        GO_TO_JEWEL, //3
        GO_TO_FOOD, //4
        SACK_IT //5
    }

	/// <summary>
	/// Delegate used to get an IXDK compliant sensorial data
	/// </summary>
    /// <returns>a collection of things into creature's view</returns>
	public delegate IList<Thing> InputVisualSensorialInformationEventHandler ();

	/// <summary>
	/// Delegate used to send Clarion external action to World Server
	/// </summary>
    /// <param name="externalAction">the clarion external action</param>
    public delegate void OutputActionChunkEventHandler(ClarionAgentActionType externalAction);

    public class ClarionAgent
    {
        #region public attributes
        public Thing SackItItem;
        #endregion  
        
        #region private attributes
		private Thread runThread;
		private Agent CurrentAgent;
		
		private DimensionValuePair InputWallAhead;
        private DimensionValuePair InputJewel;
        private DimensionValuePair InputFoodAhead;
        private DimensionValuePair InputSackIt;

		private ExternalActionChunk OutputRotateClockwise;
		private ExternalActionChunk OutputGoAhead;
        private ExternalActionChunk OutputGoToJewel;
        private ExternalActionChunk OutputGoToFood;
        private ExternalActionChunk OutputSackIt;
        #endregion
        public double[] param = new double[4];
        public double[] param_food = new double[4];
        public string foodName = "";
        public Creature Creature = new Creature();

		//Constants - used by the Clarion agent's dimensional structure
		private string SENSOR_VISUAL_DIMENSION = "VisualSensor";
		private string DIMENSION_WALL_AHEAD = "WallAhead";
        private int JEWEL_DETECTED = 0;
        private string DIMENSION_FOOD_AHEAD = "FoodAhead";
        private string DIMENSION_SACK_IT = "SackIt";

        #region public attributes
        /// <summary>
        /// The counter starts at 0 and grows by 1, so the default -1 never matches and the loop
        /// runs until Abort. A stop value must be a positive whole number to ever be reached.
        /// </summary>
        public double MaxNumberOfCognitiveCycles = -1;
        #endregion
        #region private attributes
        private double CurrentCognitiveCycle = 0;
        #endregion
        #region public attributes
        public int TimeBetweenCognitiveCycles = 0;
        #endregion

		#region Constructors
		
		/// <summary>
		/// Constructor
		/// </summary>
        public ClarionAgent()
        {
			// Creates agent
			CurrentAgent = World.NewAgent("Current Agent");

			// Create Visual Sensorial Dimensions
			InputWallAhead = World.NewDimensionValuePair(SENSOR_VISUAL_DIMENSION, DIMENSION_WALL_AHEAD);
			// All four inputs share the VisualSensor dimension and differ only by value. This
			// one's value is the integer JEWEL_DETECTED, not a string.
			InputJewel = World.NewDimensionValuePair(SENSOR_VISUAL_DIMENSION, JEWEL_DETECTED);
            InputFoodAhead = World.NewDimensionValuePair(SENSOR_VISUAL_DIMENSION, DIMENSION_FOOD_AHEAD);
            InputSackIt = World.NewDimensionValuePair(SENSOR_VISUAL_DIMENSION, DIMENSION_SACK_IT);

			// Create actions available to this agent
			OutputRotateClockwise = World.NewExternalActionChunk(ClarionAgentActionType.ROTATE_CLOCKWISE.ToString());
			OutputGoAhead = World.NewExternalActionChunk(ClarionAgentActionType.GO_AHEAD.ToString());
            OutputGoToJewel = World.NewExternalActionChunk(ClarionAgentActionType.GO_TO_JEWEL.ToString());
            OutputGoToFood = World.NewExternalActionChunk(ClarionAgentActionType.GO_TO_FOOD.ToString());
            OutputSackIt = World.NewExternalActionChunk(ClarionAgentActionType.SACK_IT.ToString());
			
			// Run
			runThread = new Thread(RunThread);
			
			System.Console.WriteLine("Agent started");
		}
		#endregion

		#region Events
		/// <summary>
		/// Handles the visual sensorial input processing
		/// </summary>
		/// Delegated function here receives information from server and sends back using the return
		/// function outside this class
		public event InputVisualSensorialInformationEventHandler OnNewVisualSensorialInformation;
		
		/// <summary>
		/// Handles the external action output processing
		/// </summary>
		/// Delegated function here receives information to be sent to server
		/// (from Clarion) and performs desired actions
		public event OutputActionChunkEventHandler OnNewExternalActionSelected;
		#endregion

		#region Public
		/// <summary>
		/// This function makes the agent starts its job
		/// </summary>
		public void Run ()
		{
			System.Console.WriteLine ("Running ...");
			
			// Starts everything
			if (runThread != null && !runThread.IsAlive)
			{
				// Agent infrastructure is created
				SetupAgentInfraStructure ();
			
				// RunThread calls this handler every cycle without a null check, so subscribe
				// before Run. Without a subscriber the rules are committed but no thread starts.
				if (OnNewVisualSensorialInformation != null)
				{
					runThread.Start (null);
				}
			}
		}
		
		/// <summary>
		/// This function makes the agent stop its job
		/// </summary>
		/// <param name="deleteAgent">delete agent after removing from simulation</param>
		public void Abort(bool deleteAgent)
		{
			System.Console.WriteLine ("Aborting ...");
			
			// Stops everything
			if (runThread != null && runThread.IsAlive)
			{
				// Thread.Abort raises ThreadAbortException inside the loop. The agent itself is
				// removed only when deleteAgent is true.
				runThread.Abort ();
			}
			
			if (CurrentAgent != null && deleteAgent)
			{
				CurrentAgent.Die();
			}
		}	
		#endregion
		
		#region Infraestructure
		/// <summary>
		/// This function sets up the complete Clarion agent infrastructure
		/// </summary>
		private void SetupAgentInfraStructure()
		{
			SetupACS ();
		}

        private void SetupMS()
        {
        }

		private void SetupACS()
		{
			SupportCalculator FixedRuleDelegateAvoidColissionWall = FixedRuleDelegateToAvoidColissionWall;
			FixedRule fixedRuleAvoidColissionWall = AgentInitializer.InitializeActionRule<FixedRule>(
			        CurrentAgent,
			        FixedRule.Factory,
			        OutputRotateClockwise, // Action
					FixedRuleDelegateAvoidColissionWall // Reference to a function to set the rule as applicable/not-applicable
			);
			
			CurrentAgent.Commit(fixedRuleAvoidColissionWall);
			
			SupportCalculator FixedRuleDelegateGoAhead = FixedRuleDelegateToGoAhead;
			FixedRule fixedRuleGoAhead = AgentInitializer.InitializeActionRule<FixedRule>(
			        CurrentAgent,
			        FixedRule.Factory,
			        OutputGoAhead, // Action
					FixedRuleDelegateGoAhead // Reference to a function to set the rule as applicable/not-applicable
			);

			CurrentAgent.Commit(fixedRuleGoAhead);

            SupportCalculator FixedRuleDelegateGoToJewel = FixedRuleDelegateToGoToJewel;
            FixedRule fixedRuleGoToJewel = AgentInitializer.InitializeActionRule<FixedRule>(
                    CurrentAgent,
                    FixedRule.Factory,
                    OutputGoToJewel, // Action
                    FixedRuleDelegateGoToJewel // Reference to a function to set the rule as applicable/not-applicable
            );

            CurrentAgent.Commit(fixedRuleGoToJewel);

            SupportCalculator FixedRuleDelegateGoToFood = FixedRuleDelegateToGoToFood;
            FixedRule fixedRuleGoToFood = AgentInitializer.InitializeActionRule<FixedRule>(
                    CurrentAgent,
                    FixedRule.Factory,
                    OutputGoToFood, // Action
                    FixedRuleDelegateGoToFood // Reference to a function to set the rule as applicable/not-applicable
            );

            CurrentAgent.Commit(fixedRuleGoToFood);

            SupportCalculator FixedRuleDelegateSackIt = FixedRuleDelegateToSackIt;
            FixedRule fixedRuleSackIt = AgentInitializer.InitializeActionRule<FixedRule>(
                    CurrentAgent,
                    FixedRule.Factory,
                    OutputSackIt, // Action
                    FixedRuleDelegateSackIt // Reference to a function to set the rule as applicable/not-applicable
            );

            CurrentAgent.Commit(fixedRuleSackIt);

            CurrentAgent.ACS.Parameters.PERFORM_RER_REFINEMENT = false;
            // FIXED selection with the fixed-rule measure at 1.0 and the others at 0.0 leaves
            // every choice to the five fixed rules committed above. With refinement off, those
            // rules are not changed during the run.
            CurrentAgent.ACS.Parameters.LEVEL_SELECTION_METHOD = ActionCenteredSubsystem.LevelSelectionMethods.FIXED;
            CurrentAgent.ACS.Parameters.LEVEL_SELECTION_OPTION = ActionCenteredSubsystem.LevelSelectionOptions.ALWAYS_COMPETE;
            CurrentAgent.ACS.Parameters.FIXED_FR_LEVEL_SELECTION_MEASURE = 1.0;
            CurrentAgent.ACS.Parameters.FIXED_IRL_LEVEL_SELECTION_MEASURE = 0.0;
            CurrentAgent.ACS.Parameters.FIXED_BL_LEVEL_SELECTION_MEASURE = 0.0;
            CurrentAgent.ACS.Parameters.FIXED_RER_LEVEL_SELECTION_MEASURE = 0.0;
		}
		#endregion

		#region Helpers
		/// <summary>
		/// This function converts a sensorial information to an IXDK structure
		/// </summary>
		/// <param name="sensorialInformation">The visual information to be packed into IXDK</param>
		/// <returns>the visual information converted to IXDK structure</returns>
		private SensoryInformation MakePerceptionFromSensorialInput (IList<Thing> sensorialInformation)	
		{
			SensoryInformation perception = World.NewSensoryInformation(CurrentAgent);

            // Any category 1 item within 35, inclusive, overrides everything else. Wall-ahead at
            // maximum selects ROTATE_CLOCKWISE, and SackItItem, param and param_food keep their
            // previous values.
            bool HasSomeWall = sensorialInformation
                          .Where(item => item.CategoryId == 1 && item.DistanceToCreature <= 35)
                          .Any();

            if(HasSomeWall){
                perception.Add(InputSackIt, CurrentAgent.Parameters.MIN_ACTIVATION);
                perception.Add(InputFoodAhead, CurrentAgent.Parameters.MIN_ACTIVATION);
                perception.Add(InputJewel, CurrentAgent.Parameters.MIN_ACTIVATION);
                perception.Add(InputWallAhead, CurrentAgent.Parameters.MAX_ACTIVATION);
            } else {
                //Procurando o Thing pra SackIt
                List<Thing> jewels = new List<Thing>();
                List<Thing> food = new List<Thing>();
                foreach (var item in sensorialInformation){
                    // Items are checked in the order the sensor lists them, not by distance, and
                    // the first one that fits either of the next two branches decides the whole
                    // perception. Any category other than 0, 1, 21 or 22 within 35 counts for
                    // sack-it, so a category 3 item this close is sacked rather than added to
                    // jewels.
                    if(item.CategoryId != 0 && item.CategoryId != 21 && item.CategoryId != 22 && item.CategoryId != 1 && item.DistanceToCreature <= 35){
                        // SackItItem is never cleared, so it names the last item chosen for
                        // sack-it until another replaces it.
                        SackItItem = item;
                        perception.Add(InputSackIt, CurrentAgent.Parameters.MAX_ACTIVATION);
                        perception.Add(InputFoodAhead, CurrentAgent.Parameters.MIN_ACTIVATION);
                        perception.Add(InputJewel, CurrentAgent.Parameters.MIN_ACTIVATION);

                        return perception;
                    } else if (item.CategoryId == 21 && item.DistanceToCreature <= 35 && Creature.Fuel >= 450){
                        perception.Add(InputWallAhead, CurrentAgent.Parameters.MAX_ACTIVATION);
                        perception.Add(InputSackIt, CurrentAgent.Parameters.MIN_ACTIVATION);
                        perception.Add(InputJewel, CurrentAgent.Parameters.MIN_ACTIVATION);
                        perception.Add(InputFoodAhead, CurrentAgent.Parameters.MIN_ACTIVATION);
                        return perception;
                    }
                    else
                    {
                        if (item.CategoryId == 21)
                        {
                            food.Add(item);
                        }
                        if (item.CategoryId == 3)
                        {
                            jewels.Add(item);
                        }
                    }
                }
                // This threshold must match the 450 in the branch above, or an item within 35
                // could be neither avoided nor sought. Creature.Fuel is only read in this class, never
                // assigned.
                if (Creature.Fuel  < 450)
                {
                    if (food.Count > 0)
                    {
                        Console.WriteLine("Energia baixa! \n");
                        // param_food and foodName change only when this branch picks a food;
                        // otherwise they hold the last target, even after the food is gone.
                        food = food.OrderBy(o => o.DistanceToCreature).ToList();
                        int x = (int)food[0].X1;
                        int y = (int)food[0].Y1;
                        int d = (int)food[0].DistanceToCreature;
                        param_food[0] = x;
                        param_food[1] = y;
                        param_food[2] = d;
                        foodName = food[0].Name;
                        Console.WriteLine("Comida, Pos: " + x + " , " + y + " Dist = " + d);
                        perception.Add(InputWallAhead, CurrentAgent.Parameters.MIN_ACTIVATION);
                        perception.Add(InputSackIt, CurrentAgent.Parameters.MIN_ACTIVATION);
                        perception.Add(InputJewel, CurrentAgent.Parameters.MIN_ACTIVATION);
                        perception.Add(InputFoodAhead, CurrentAgent.Parameters.MAX_ACTIVATION);
                        return perception;
                    }
                    
                }
                // Only category 3 items farther than 35 reach this list. The nearest wins, and
                // OrderBy is stable, so ties keep sensor order. Example: jewels at 120 and 60.8
                // give param = {x, y, 60}, with coordinates and distance cut to int. Slot 3 is
                // never written here, and param keeps its old values on cycles with no jewel.
                if (jewels.Count > 0)
                {
                    Console.WriteLine("Found " + jewels.Count + " Jewels !!");
                    jewels = jewels.OrderBy(o => o.DistanceToCreature).ToList();
                    int x = (int)jewels[0].X1;
                    int y = (int)jewels[0].Y1;
                    int d = (int)jewels[0].DistanceToCreature;
                    param[0] = x;
                    param[1] = y;
                    param[2] = d;
                    // Only the jewel pair is set on this path. GoToJewel fires on it unless wall,
                    // sack-it or food is at maximum.
                    perception.Add(InputJewel, CurrentAgent.Parameters.MAX_ACTIVATION);
                }
                else
                {
                    perception.Add(InputWallAhead, CurrentAgent.Parameters.MAX_ACTIVATION);
                    perception.Add(InputSackIt, CurrentAgent.Parameters.MIN_ACTIVATION);
                    perception.Add(InputJewel, CurrentAgent.Parameters.MIN_ACTIVATION);
                    perception.Add(InputFoodAhead, CurrentAgent.Parameters.MIN_ACTIVATION);
                }

            }
                
			return perception;
		}
		#endregion
		
		#region Rule Delegate Functions
        /// <summary>
        /// This function is the delegate function used to determine
        /// whether rule b is applicable or not
        /// </summary>
        /// <param name="CurrentInput">the curring input</param>
        /// <param name="Target">the target rule</param>
        /// <returns>a value within the interval [0,1]</returns> 
        private double FixedRuleDelegateToAvoidColissionWall(ActivationCollection CurrentInput, Rule Target)
		{
			// Supports are always 0.0 or 1.0. Every other rule returns 0.0 when wall-ahead is at
			// maximum, so this rule alone applies then.
			return CurrentInput.Contains(InputWallAhead, CurrentAgent.Parameters.MAX_ACTIVATION) ? 1.0 : 0.0;
		}


        private double FixedRuleDelegateToSackIt(ActivationCollection CurrentInput, Rule Target)
        {
            // Wall-ahead is checked first so turning away takes priority over sacking.
            if (CurrentInput.Contains(InputWallAhead, CurrentAgent.Parameters.MAX_ACTIVATION))
            {
                return 0.0;
            }
            else if (CurrentInput.Contains(InputSackIt, CurrentAgent.Parameters.MAX_ACTIVATION))
            {
                return 1.0;
            }
            else { 
                return 0.0; 
            }
        }
		
		/// <summary>
        /// This function is the delegate function used to determine
        /// whether rule b is applicable or not
		/// </summary>
        /// <param name="CurrentInput">the curring input</param>
        /// <param name="Target">the target rule</param>
        /// <returns>a value within the interval [0,1]</returns>
		private double FixedRuleDelegateToGoAhead(ActivationCollection CurrentInput, Rule Target)
		{
			return (CurrentInput.Contains(InputWallAhead, CurrentAgent.Parameters.MIN_ACTIVATION) 
                    && CurrentInput.Contains(InputFoodAhead, CurrentAgent.Parameters.MIN_ACTIVATION)
                    && CurrentInput.Contains(InputJewel, CurrentAgent.Parameters.MIN_ACTIVATION)) ? 1.0 : 0.0;
		}

        private double FixedRuleDelegateToGoToFood(ActivationCollection CurrentInput, Rule Target)
        {
            
            if (CurrentInput.Contains(InputWallAhead, CurrentAgent.Parameters.MAX_ACTIVATION))
            { return 0.0; }
            return (CurrentInput.Contains(InputFoodAhead, CurrentAgent.Parameters.MAX_ACTIVATION)) ? 1.0 : 0.0;
        }

        private double FixedRuleDelegateToGoToJewel(ActivationCollection CurrentInput, Rule Target)
        {

            if (CurrentInput.Contains(InputWallAhead, CurrentAgent.Parameters.MAX_ACTIVATION))
            { return 0.0; }
            if (CurrentInput.Contains(InputSackIt, CurrentAgent.Parameters.MAX_ACTIVATION)) {
                return 0.0;
            }
            if (CurrentInput.Contains(InputFoodAhead, CurrentAgent.Parameters.MAX_ACTIVATION)) { 
                return 0.0;
            }

            return (CurrentInput.Contains(InputJewel, CurrentAgent.Parameters.MAX_ACTIVATION)) ? 1.0 : 0.0;
        }
		#endregion

		#region Run thread
		private void RunThread(object obj)
		{
			System.Console.WriteLine ("Starting Cognitive Cycle ... press CTRL-C to finish !");
			
			// The following loop should never finish, unless the user says so ...
			while (CurrentCognitiveCycle != MaxNumberOfCognitiveCycles)
			{
                // Get visual sensorial input from the server and then feeds BL and FR
				IList<Thing> currentInput = OnNewVisualSensorialInformation();
				SensoryInformation currentPerception = MakePerceptionFromSensorialInput (currentInput);

				CurrentAgent.Perceive (currentPerception);

				// Get next external action chunk from ACS
				ExternalActionChunk	nextExternalActionChunk = CurrentAgent.GetChosenExternalAction (currentPerception);
				
				// Gets the selected external action to the server and moves on !
				string nextExternalActionChunkString = nextExternalActionChunk.LabelAsIComparable.ToString ();
				// The chunk labels come from the enum names in the constructor, so this parse
				// round-trips, and renaming a member changes both sides. An unknown label would
				// throw here and end the thread.
				ClarionAgentActionType nextExternalAction = (ClarionAgentActionType) System.Enum.Parse (typeof (ClarionAgentActionType), nextExternalActionChunkString, true);

				if (OnNewExternalActionSelected != null)
				{
					// The cycle is still counted and the pause still taken without a subscriber,
					// so the action is dropped, not delayed.
					OnNewExternalActionSelected(nextExternalAction);
				}
				
				// A new cognitive cycle is done !
				CurrentCognitiveCycle++;
				
				// Should this thread sleep before that?
				if (TimeBetweenCognitiveCycles > 0)
				{
					// The value is in milliseconds. Zero or a negative value means no pause
					// between cycles.
					Thread.Sleep (TimeBetweenCognitiveCycles);
				}
			}
		}
		#endregion
	}
}
