/*
 * Holds a lighting test case: a list of gateways, a behavior name, per-channel enable flags and a
 * numeric threshold, with subclasses whose run() sends light levels to every gateway in the list.
 * Callers set behaviorType and the channel flags, then call run() again and again. In "Fast Blink"
 * each call advances one step of an off/on toggle whose phase is kept in aq_state or pir_state
 * between calls, so the blink speed depends on how often run() is called. In "Animate" one call
 * does a full on-then-off sweep and blocks the calling thread with Thread.Sleep. thresholdCrossed
 * tests a reading against threshold.
 */
using System.Collections.Generic;
using System.Threading;

namespace BelbeZo
{
    /// <summary>
    /// Base case that stores the settings the subclasses' run() methods read; its own run() has an
    /// empty body, so behavior comes only from overrides.
    /// </summary>
    public class TestCase
    {
        /// <summary>
        /// Assigned only by the three-argument TestCase constructor; none of the subclass
        /// constructors set it.
        /// </summary>
        public Home parent;
        /// <summary>
        /// run() loops go through this list in order, and each enabled channel is applied to one
        /// gateway before moving to the next.
        /// </summary>
        public List<gateway> demoGateways;

        public gateway triggerGateway;
        public string triggerType;
        public string behaviorType;

		public virtual string name { get; set; }
        public virtual double threshold { get; set; }

		public virtual int blinkRate{ get; set; }


        /// <summary>
        /// Private and changed only through enableTestcase and disableTestcase; the run() methods
        /// here never check it, so any gating on it is up to the caller.
        /// </summary>
        private bool testCaseEnabled;
        public bool triggerSet;

        /// <summary>
        /// Each flag adds its channel to the steps in run(); cool and warm are not sent separately
        /// but merged into a single setCoolWarm call.
        /// </summary>
        public bool redEnabled;
        public bool greenEnabled;
        public bool blueEnabled;
        public bool whiteEnabled;
        public bool coolEnabled;
        public bool warmEnabled;

        /// <summary>
        /// Phase counters for "Fast Blink"; as int fields they start at 0, so the first run() turns
        /// the enabled channels off.
        /// </summary>
        public int pir_state;
        public int aq_state;
        public int al_state;



        /// <summary>
        /// Sets readable defaults so a case built this way has non-null name and type strings, no
        /// channels enabled and an empty, usable gateway list.
        /// </summary>
        public TestCase()
        {
            name = "n/a";
            behaviorType = "none";
            triggerType = "none";
            triggerSet = false;
            testCaseEnabled = false;

            redEnabled = false;
            greenEnabled = false;
            blueEnabled = false;
            whiteEnabled = false;
            coolEnabled = false;
            warmEnabled = false;

            threshold = 0;


          
			demoGateways = new List<gateway> ();
		

		}

        /// <summary>
        /// Does not chain to the parameterless constructor, so name, behaviorType and triggerType
        /// stay null and every flag is false; the list is kept by reference, not copied.
        /// </summary>
        public TestCase(List<gateway> gatewayList, string usecase_type, Home home)
        {
            demoGateways = gatewayList;
            parent = home;

            
        }
       
        

        public void enableTestcase()
        {
            testCaseEnabled = true;
        }
        public void disableTestcase()
        {
            testCaseEnabled = false;
        }

        public bool isTestCaseEnabled()
        {
            return testCaseEnabled;
        }

        public void enablRed()
        {
            redEnabled = true;
        }
        public void disableRed()
        {
            redEnabled = false;
        }
        public void enablGreen()
        {
            greenEnabled = true;
        }
        public void disableGreen()
        {
            greenEnabled = false;
        }
        public void enablBlue()
        {
            blueEnabled = true;
        }
        public void disableBlue()
        {
            blueEnabled = false;
        }

        public void enablWhite()
        {
            whiteEnabled = true;
        }
        public void disableWhite()
        {
            whiteEnabled = false;
        }
        public void enablCool()
        {
            coolEnabled = true;
        }
        public void disableCool()
        {
            coolEnabled = false;
        }
        public void enablWarm()
        {
            warmEnabled = true;
        }
        public void disableWarm()
        {
            warmEnabled = false;
        }

        /// <summary>
        /// Appends to whatever list demoGateways refers to, so when that list came from a
        /// constructor argument the caller's list grows too.
        /// </summary>
        public void addGateway(gateway gw)
        {
            demoGateways.Add(gw);
        }

        public virtual void run()
        {
            

        }
        /// <summary>
        /// Inclusive test: with threshold 50, a reading of 50 returns true and 49.9 returns false;
        /// with the default threshold of 0, every non-negative reading counts as crossed.
        /// </summary>
        public virtual bool thresholdCrossed(double val)
        {
            if (val >= threshold)
            {
                return true;
            }
            return false;
        }
        public void setThreshold(double val)
        {
            threshold = val;
          
        }

        public void getThreshold(double val)
        {
            threshold = val;
        }

     
    }

    /// <summary>
    /// Air-quality variant whose run() toggles its blink phase through aq_state.
    /// </summary>
    public class AirQualityTestcase : TestCase
    {
        public AirQualityTestcase()
        {
           
        }
        public AirQualityTestcase(string n)
        {
            name = n;
        }
        /// <summary>
        /// The implicit base() call runs the parameterless TestCase constructor first, so defaults
        /// are set and the empty list it creates is then replaced by gatewayList.
        /// </summary>
        public AirQualityTestcase(List<gateway> gatewayList, string usecase_type, Home home)
        {
            demoGateways = gatewayList;

        }

        public override void run()
        {

            // Plain string comparison: "fast blink" or any other spelling matches no branch, and
            // run() then sends nothing.
            if (behaviorType == "Fast Blink")
            {
                // Only 0 and 1 are handled; any other value written to aq_state matches no case,
                // and the phase then never changes again until it is reset.
                switch (aq_state)
                {
                    case 0:
                        foreach (gateway gw in demoGateways)
                        {
                            if (redEnabled)
                            {
                                gw.Red(0, 0);
                            }
                            if (greenEnabled)
                            {
                                gw.Green(0,0);
                            }
                            if (blueEnabled)
                            {
                                gw.Blue(0,0);
                            }
                            if (whiteEnabled)
                            {
                                gw.White(0,0);

                            }
                            // When both are enabled one setCoolWarm call carries both levels,
                            // because separate calls for cool and warm would each write both of
                            // its first two arguments.
                            if (coolEnabled && warmEnabled)
                            {
                                gw.setCoolWarm(0, 0 , 0,250, 0);

                            }
                            else if (coolEnabled)
                            {
                                gw.setCoolWarm(0, 0, 0, 250, 0);
                            }
                            else if (warmEnabled)
                            {
                                gw.setCoolWarm(0, 0, 0,250, 0);
                            }

                        }
                            // Flipping the phase here makes the next run() take case 1; two calls
                            // give one full off/on cycle.
                            aq_state = 1;

                        break;
                    case 1:
                        foreach (gateway gw in demoGateways)
                        {
                            if (redEnabled)
                            {
                                gw.Red(200, 0);
                            }
                            if (greenEnabled)
                            {
                                gw.Green(200,0);
                            }
                            if (blueEnabled)
                            {
                                gw.Blue(200,0);
                            }
                            if (whiteEnabled)
                            {
                                gw.White(200,0);

                            }
                            if (coolEnabled && warmEnabled)
                            {
                                // The first argument carries the cool level and the second the
                                // warm level, as the cool-only and warm-only branches below show
                                // by putting 200 in just one of them.
                                gw.setCoolWarm(200, 200, 0,250, 0);
                            }
                            else if (coolEnabled)
                            {
                                gw.setCoolWarm(200, 0 ,0,250, 0);
                            }
                            else if (warmEnabled)
                            {
                                gw.setCoolWarm(0, 200, 0,250, 0);
                            }

                        }
                        // Back to 0 so the next call turns the channels off again.
                        aq_state = 0;

                        break;
                }

            }
            else if (behaviorType == "Slow Blink")
            {

            }
            else if (behaviorType == "Animate")
            {
                // First pass raises each enabled channel to 100 and waits 220 ms after each one.
                // For example, two gateways with red and green enabled take 4 × 220 = 880 ms here,
                // 400 ms in the pause, and 4 × 200 = 800 ms in the off pass: 2080 ms blocked per
                // run().
                foreach (gateway gw in demoGateways)
                {
                    int int_time = 220;
                    if (redEnabled)
                    {
                        gw.Red(100, 0);
                        Thread.Sleep(int_time);
                    }
                    if (greenEnabled)
                    {
                        gw.Green(100, 0);
                        Thread.Sleep(int_time);
                    }
                    if (blueEnabled)
                    {
                        gw.Blue(100, 0);
                        Thread.Sleep(int_time);
                    }
                    if (whiteEnabled)
                    {
                        gw.White(100,0);
                        Thread.Sleep(int_time);
                    }
                    if (coolEnabled && warmEnabled)
                    {
                        gw.setCoolWarm(100, 100,  0,250, 0);
                        Thread.Sleep(int_time);
                    }
                    else if (coolEnabled)
                    {
                        gw.setCoolWarm(100, 0, 0,250, 0);
                        Thread.Sleep(int_time);
                    }
                    else if (warmEnabled)
                    {
                        gw.setCoolWarm(0, 100, 0,250, 0);
                        Thread.Sleep(int_time);
                    }

                }
                // Holds all lit channels for 400 ms between the on pass and the off pass.
                Thread.Sleep(400);
                // Second pass turns the same channels off in the same gateway and channel order,
                // with 200 ms between steps, so the sweep ends with everything dark.
                foreach (gateway gw in demoGateways)
                {
                    int int_time = 200;
                    if (redEnabled)
                    {
                        gw.Red(0, 0);
                        Thread.Sleep(int_time);
                    }
                    if (greenEnabled)
                    {
                        gw.Green(0,0);
                        Thread.Sleep(int_time);
                    }
                    if (blueEnabled)
                    {
                        gw.Blue(0,0);
                        Thread.Sleep(int_time);
                    }
                    if (whiteEnabled)
                    {
                        gw.White(0,0);
                        Thread.Sleep(int_time);
                    }
                    if (coolEnabled && warmEnabled)
                    {
                        gw.setCoolWarm(0, 0, 0,250, 0);
                        Thread.Sleep(int_time);
                    }
                    else if (coolEnabled)
                    {
                        gw.setCoolWarm(0, 0,0,250, 0);
                        Thread.Sleep(int_time);
                    }
                    else if (warmEnabled)
                    {
                        gw.setCoolWarm(0, 0,0,250, 0);
                        Thread.Sleep(int_time);
                    }

                }
            }
        }
    }

    /// <summary>
    /// Motion-sensor variant that does the same steps as AirQualityTestcase.run but keeps its "Fast
    /// Blink" phase in pir_state, so the two types keep separate phases.
    /// </summary>
    public class PirTestcase : TestCase
    {
        public PirTestcase(string n)
        {
            name = n;
        }

        public PirTestcase(List<gateway> gatewayList, string usecase_type, Home home)
        {
            demoGateways = gatewayList;

        }
        public override void run()
        {

            if (behaviorType == "Fast Blink")
            {
                // As with aq_state, only 0 and 1 move the toggle; a starting value of 0 means the
                // first call switches the lights off.
                switch (pir_state)
                {
					case 0:
						foreach (gateway gw in demoGateways)
						{
							if (redEnabled)
							{
								gw.Red(0, 0);
							}
							if (greenEnabled)
							{
								gw.Green(0, 0);
							}
							if (blueEnabled)
							{
								gw.Blue(0, 0);
							}
							if (whiteEnabled)
							{
								gw.White(0, 0);

							}
							if (coolEnabled && warmEnabled)
							{
								gw.setCoolWarm(0, 0, 0, 250, 0);

							}
							else if (coolEnabled)
							{
								gw.setCoolWarm(0, 0, 0, 250, 0);
							}
							else if (warmEnabled)
							{
								gw.setCoolWarm(0, 0, 0, 250, 0);
							}

						}
						pir_state = 1;

						break;
					case 1:
						foreach (gateway gw in demoGateways)
						{
							if (redEnabled)
							{
								gw.Red(200, 0);
							}
							if (greenEnabled)
							{
								gw.Green(200, 0);
							}
							if (blueEnabled)
							{
								gw.Blue(200, 0);
							}
							if (whiteEnabled)
							{
								gw.White(200, 0);

							}
							if (coolEnabled && warmEnabled)
							{
								gw.setCoolWarm(200, 200, 0, 250, 0);
							}
							else if (coolEnabled)
							{
								gw.setCoolWarm(200, 0, 0, 250, 0);
							}
							else if (warmEnabled)
							{
								gw.setCoolWarm(0, 200, 0, 250, 0);
							}

						}
						pir_state = 0;

						break;
				}

            }
            else if (behaviorType == "Slow Blink")
            {

            }
            else if (behaviorType == "Animate")
            {
                // Same timing as the air-quality sweep: 220 ms after each step of the on pass, 400
                // ms held, then 200 ms after each step of the off pass.
                foreach (gateway gw in demoGateways)
                {
                    int int_time = 220;
                    if (redEnabled)
                    {
                        gw.Red(100, 0);
                        Thread.Sleep(int_time);
                    }
                    if (greenEnabled)
                    {
                        gw.Green(100, 0);
                        Thread.Sleep(int_time);
                    }
                    if (blueEnabled)
                    {
                        gw.Blue(100, 0);
                        Thread.Sleep(int_time);
                    }
                    if (whiteEnabled)
                    {
                        gw.White(100, 0);
                        Thread.Sleep(int_time);
                    }
                    if (coolEnabled && warmEnabled)
                    {
                        gw.setCoolWarm(100, 100, 0, 250, 0);
                        Thread.Sleep(int_time);
                    }
                    else if (coolEnabled)
                    {
                        gw.setCoolWarm(100, 0, 0, 250, 0);
                        Thread.Sleep(int_time);
                    }
                    else if (warmEnabled)
                    {
                        gw.setCoolWarm(0, 100, 0, 250, 0);
                        Thread.Sleep(int_time);
                    }

                }
                Thread.Sleep(400);
                foreach (gateway gw in demoGateways)
                {
                    int int_time = 200;
                    if (redEnabled)
                    {
                        gw.Red(0, 0);
                        Thread.Sleep(int_time);
                    }
                    if (greenEnabled)
                    {
                        gw.Green(0, 0);
                        Thread.Sleep(int_time);
                    }
                    if (blueEnabled)
                    {
                        gw.Blue(0, 0);
                        Thread.Sleep(int_time);
                    }
                    if (whiteEnabled)
                    {
                        gw.White(0, 0);
                        Thread.Sleep(int_time);
                    }
                    if (coolEnabled && warmEnabled)
                    {
                        gw.setCoolWarm(0, 0, 0, 250, 0);
                        Thread.Sleep(int_time);
                    }
                    else if (coolEnabled)
                    {
                        gw.setCoolWarm(0, 0, 0, 250, 0);
                        Thread.Sleep(int_time);
                    }
                    else if (warmEnabled)
                    {
                        gw.setCoolWarm(0, 0, 0, 250, 0);
                        Thread.Sleep(int_time);
                    }

                }
            }
        }
    }

    /// <summary>
    /// Its run() override has an empty body, so calling run() on it sends nothing to the gateways.
    /// </summary>
    public class AlTestcase : TestCase
    {

        public AlTestcase(string n)
        {
            name = n;
        }
        /// <summary>
        /// base() runs the parameterless TestCase constructor before gatewayList replaces the empty
        /// list, so defaults such as behaviorType "none" stay in place.
        /// </summary>
        public AlTestcase(List<gateway> gatewayList, string usecase_type, Home home)
        {
            demoGateways = gatewayList;
        }
        public override void run()
        {

        }

    }

}
