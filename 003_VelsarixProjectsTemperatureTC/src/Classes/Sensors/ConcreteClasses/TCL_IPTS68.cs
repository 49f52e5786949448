/*
 * Gives the L converter a 113-entry voltage table at 10-degree steps from -200 and builds both
 * directions from it. A direct table function maps temperature to voltage and an inverse table
 * function maps voltage to temperature. TCL's conversion calls the inverse directly.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    internal   class TCL_IPTS68 : TCL
    {

        private const double TEMPERATURE_DELTA = 10.0;
        /// <summary>
        /// With start -200 and step 10, entry i belongs to -200 + 10 × i. Index 20 is 0 and holds
        /// 0.00, and the last index, 112, is 920, two steps past the 900 upper limit.
        /// </summary>
        private double[] tcLTable = new double[]
        { 
            -8.15
          , -7.86
          , -7.56
          , -7.25
          , -6.93
          , -6.60
          , -6.26
          , -5.90
          , -5.53
          , -5.15
          , -4.75
          , -4.33
          , -3.89
          , -3.44
          , -2.98
          , -2.51
          , -2.03
          , -1.53
          , -1.02
          , -0.51
          , 0.00
          , 0.52
          , 1.05
          , 1.58
          , 2.11
          , 2.65
          , 3.19
          , 3.73
          , 4.27
          , 4.82
          , 5.37
          , 5.92
          , 6.47
          , 7.03
          , 7.59
          , 8.15
          , 8.71
          , 9.27
          , 9.83
          , 10.39
          , 10.95
          , 11.51
          , 12.07
          , 12.63
          , 13.19
          , 13.75
          , 14.31
          , 14.88
          , 15.44
          , 16.00
          , 16.56
          , 17.12
          , 17.68
          , 18.24
          , 18.80
          , 19.36
          , 19.92
          , 20.48
          , 21.04
          , 21.60
          , 22.16
          , 22.72
          , 23.29
          , 23.86
          , 24.43
          , 25.00
          , 25.57
          , 26.14
          , 26.71
          , 27.28
          , 27.85
          , 28.43
          , 29.01
          , 29.59
          , 30.17
          , 30.75
          , 31.33
          , 31.91
          , 32.49
          , 33.08
          , 33.67
          , 34.26
          , 34.85
          , 35.44
          , 36.04
          , 36.64
          , 37.25
          , 37.85
          , 38.47
          , 39.09
          , 39.72
          , 40.35
          , 40.98
          , 41.62
          , 42.27
          , 42.92
          , 43.57
          , 44.23
          , 44.89
          , 45.55
          , 46.22
          , 46.89
          , 47.57
          , 48.25
          , 48.94
          , 49.63
          , 50.32
          , 51.02
          , 51.72
          , 52.43
          , 53.14
          , 53.85
        };

       /// <summary>
       /// Index of the 0.00 entry, at -200 + 20 × 10 = 0; it must move if entries are added before
       /// it.
       /// </summary>
       private const int ZERO_INDEX = 20;
        internal TCL_IPTS68()
        {
            // Both functions take the same array and start, so an edit to the table or to
            // LOWER_TEMPERATURE changes both directions alike.
            ReferenceFunction = new TableFunctionDirect(tcLTable, LOWER_TEMPERATURE, TEMPERATURE_DELTA, ZERO_INDEX);
            InverseFunction = new TableFunctionInverse(tcLTable, LOWER_TEMPERATURE, TEMPERATURE_DELTA);
        }


        public override string ConstructorString { get { return "TC-L"; } }

        public override string Name { get { return "TC-L / " + Scales[0]; } }

        public override string[] Scales { get { return new string[] { "DIN-43710" }; } }
    }

}
