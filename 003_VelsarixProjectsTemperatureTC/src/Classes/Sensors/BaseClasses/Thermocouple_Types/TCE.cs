/*
 * Sets up the E converter: limits -270 to 1000, one decimal place, ITS-90 and IPTS-68 reference
 * ranges, ITS-90 inverse ranges, and a lookup table for the lowest voltages. The constructor fills
 * the three protected dictionaries for derived classes to wrap in functions, and it builds the
 * table-based inverse itself. CalculateInitialApproximationOfTemperature sends inputs below -8.825
 * to the table and all others to InverseFunction, which the derived class must assign.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Converters;
using System.Collections.Generic;
namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types
{

    internal abstract class TCE : TCConverter
    {
        private const double LOWER_TEMPERATURE = -270.0;
        private const double UPPER_TEMPERATURE = 1000.0;

        /// <summary>
        /// This is the switch point between the table and InverseFunction. It sits between the
        /// table entries -8.84958 and -8.82458, the 70th and 71st values, and above the first
        /// inverse range's lower bound of -8.900.
        /// </summary>
        private const double LOWER_mV_THAT_INVERSE_IS_VALID = -8.825;

        private const double PRECISION = 0.1;

        private int DECIMAL_PLACES = 1;





        /// <summary>
        /// The two ITS-90 reference arrays split at 0: this one is registered for -300 to 0, and
        /// the second one for 0 to 1050.
        /// </summary>
        private double[] tcE_ITS90_Reference_Coefficients_For_First_Range = new double[]
        { 0.0
          ,0.58665508708E-1
          ,0.45410977124E-4
          ,-0.77998048686E-6
          ,-0.25800160843E-7
          ,-0.59452583057E-9
          ,-0.93214058667E-11
          ,-0.10287605534E-12
          ,-0.80370123621E-15
          ,-0.43979497391E-17
          ,-0.16414776355E-19
          ,-0.39673619516E-22
          ,-0.55827328721E-25
          ,-0.34657842013E-28

         };

        private double[] tcE_ITS90_Reference_Coefficients_For_Second_Range = new double[]
        {  
            0.0
           ,0.58665508710E-1
           ,0.45032275582E-4
           ,0.28908407212E-7
           ,-0.33056896652E-9
           ,0.65024403270E-12
           ,-0.19197495504E-15
           ,-0.12536600497E-17
           ,0.21489217569E-20
           ,-0.14388041782E-23
           ,0.35960899481E-27

    

        };

        private double[] tcE_ITS90_Inverse_Coefficients_For_First_Range = new double[]
        { 
            0.0
          ,16.977288
          ,-0.4351497
          ,-0.15859697
          ,-0.092502871
          ,-0.026084314
          ,-0.0041360199
          ,-0.00034034030
          ,-0.0000115648900

         };
        private double[] tcE_ITS90_Inverse_Coefficients_For_Second_Range = new double[]
        { 
            0.0
          ,17.057035
          ,-0.23301759
          ,0.0065435585
          ,-0.000073562749
          ,-0.0000017896001
          ,0.000000084036165
          ,-0.0000000013735879
          ,0.000000000010629823
          ,-0.000000000000032447087

         };

         protected Dictionary<IRange, double[]> tcE_ITS90_Reference_Coefficients = new Dictionary<IRange, double[]>();
         /// <summary>
         /// Filled in the constructor alongside the ITS-90 dictionary, so a derived class can build
         /// its reference function on either scale.
         /// </summary>
         protected Dictionary<IRange, double[]> tcE_IPTS68_Reference_Coefficients = new Dictionary<IRange, double[]>();
         protected Dictionary<IRange, double[]> tcE_ITS90_Inverse_Coefficients = new Dictionary<IRange, double[]>();


         /// <summary>
         /// Holds 72 values rising from -9.83495 to -8.79933. The constructor passes it with start
         /// LOWER_TEMPERATURE (-270) and step 1.0, so at one value per step the last lies at -199.
         /// Inputs below the first value, -9.83495, lie outside the table.
         /// </summary>
         private double[] tcETableForTemperaturesBelowNegative200CelsiusDegreesNegative_ITS90 = 
            { 
                -9.83495,-9.83314,-9.83083,-9.82806,-9.82484,-9.82117,-9.81708,-9.81256,-9.80763,-9.80230,-9.79658
              ,-9.79046,-9.78395,-9.77707,-9.76980,-9.76216,-9.75414,-9.74576,-9.73701,-9.72789,-9.71841,-9.70856
              ,-9.69836,-9.68779,-9.67687,-9.66560,-9.65397,-9.64198,-9.62965,-9.61697,-9.60394,-9.59056,-9.57685
              ,-9.56279,-9.54839,-9.53365,-9.51858,-9.50318,-9.48745,-9.47139,-9.45500,-9.43829,-9.42126,-9.40392
              ,-9.38625,-9.36828,-9.34999,-9.33140,-9.31250,-9.29330,-9.27380,-9.25401,-9.23391,-9.21353,-9.19286
              ,-9.17189,-9.15065,-9.12912,-9.10731,-9.08523,-9.06287,-9.04023,-9.01733,-8.99415,-8.97071,-8.94701
              ,-8.92304,-8.89881,-8.87432,-8.84958,-8.82458,-8.79933
            };

 

         private double[] tcE_IPTS68_Reference_Coefficients_For_First_Range = new double[]
         { 
             0.0
           ,0.58695857799E-1
           ,0.51667517705E-4
           ,-0.44652683347E-6
           ,-0.17346270905E-7
           ,-0.48719368427e-9
           ,-0.88896550447e-11
           ,-0.10930767375e-12
           ,-0.91784535039e-15
           ,-0.52575158521e-17
           ,-0.20169601996e-19
           ,-0.49502138782e-22
           ,-0.70177980633e-25
           ,-0.43671808488e-28

         };
         
         private double[] tcE_IPTS68_Reference_Coefficients_For_Second_Range = new double[]
        { 
             0.0
           ,0.58695857799e-1
           ,0.43110945462e-4
           ,0.57220358202e-7
           ,-0.54020668085e-9
           ,0.15425922111e-11
           ,-0.24850089136e-14
           ,0.23389721459e-17
           ,-0.11946296815e-20
           ,0.25561127497e-24

    

        };
        
        /// <summary>
        /// The two ITS-90 reference ranges meet at 0.0, so 0 lies on both; the range lookup in
        /// PicewisePoly decides which one applies there.
        /// </summary>
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = -300.0;


        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 0.0;
        private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = 0.0;
        private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 1050.0;
        

        /// <summary>
        /// The inverse ranges run from -8.900 to 0 and from 0 to 76.5. Inputs from -8.900 to -8.825
        /// never reach the first range through CalculateInitialApproximationOfTemperature, because
        /// the table takes everything below -8.825.
        /// </summary>
        private const double FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90 = -8.900;

        private const double FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90 = 0.0;

        private const double SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90 = 0.0;
        private const double SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90 = 76.5;





        /// <summary>
        /// The IPTS-68 ranges match the ITS-90 ones below 0 but run to 1100 instead of 1050 above
        /// it.
        /// </summary>
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = -300.0;


        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 0.0;
        private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = 0.0;
        private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 1100.0;     

        /// <summary>
        /// Table-based inverse built in the constructor and used only for inputs below
        /// LOWER_mV_THAT_INVERSE_IS_VALID.
        /// </summary>
        private IMathFunction   InverseFunctionForTemperaturesBelowMinus200CelsiusDegrees;



         protected override  double CalculateInitialApproximationOfTemperature(double  mV)
        {
            // The comparison uses the tolerance 1e-05. For example, -9.0 is below -8.825 and goes
            // to the table, while -5.0 goes to InverseFunction and falls in its first range,
            // -8.900 to 0.
            if (mV.IsLessThan(LOWER_mV_THAT_INVERSE_IS_VALID, 1e-05))
                return InverseFunctionForTemperaturesBelowMinus200CelsiusDegrees.Evaluate(mV);
            else
                return InverseFunction.Evaluate(mV);
        }




        protected  TCE()
        {
            TemperatureLimits = new Range(LOWER_TEMPERATURE, UPPER_TEMPERATURE);
            // The table start is LOWER_TEMPERATURE, so changing the lower limit also changes the
            // start passed to the table.
            InverseFunctionForTemperaturesBelowMinus200CelsiusDegrees = new TableFunctionInverse(tcETableForTemperaturesBelowNegative200CelsiusDegreesNegative_ITS90, LOWER_TEMPERATURE, 1.0);
            // Each Initialize call adds ranges to a dictionary that the derived constructor reads
            // after this body finishes, so these calls must stay here.
            InitializeReferenceCoefficientsITS90();
            InitializeReferenceCoefficientsIPTS68();
            InitializeInverseCoefficientsITS90();
            _decimalPlaces = DECIMAL_PLACES;
        }

        private void InitializeInverseCoefficientsITS90()
        {
            PicewisePoly.AddRange(tcE_ITS90_Inverse_Coefficients, FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90, FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90, tcE_ITS90_Inverse_Coefficients_For_First_Range);
            PicewisePoly.AddRange(tcE_ITS90_Inverse_Coefficients, SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90, SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90, tcE_ITS90_Inverse_Coefficients_For_Second_Range);
        }

        private void InitializeReferenceCoefficientsIPTS68()
        {
            PicewisePoly.AddRange(tcE_IPTS68_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcE_IPTS68_Reference_Coefficients_For_First_Range);
            PicewisePoly.AddRange(tcE_IPTS68_Reference_Coefficients,  SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcE_IPTS68_Reference_Coefficients_For_Second_Range);
        }

        private void InitializeReferenceCoefficientsITS90()
        {
            PicewisePoly.AddRange(tcE_ITS90_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcE_ITS90_Reference_Coefficients_For_First_Range);
            PicewisePoly.AddRange(tcE_ITS90_Reference_Coefficients, SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcE_ITS90_Reference_Coefficients_For_Second_Range);
        }

    }

}
