/*
 * Sets up the T converter: limits -260 to 400, one decimal place, ITS-90 and IPTS-68 reference
 * ranges, ITS-90 inverse ranges, and a lookup table for the lowest voltages. The constructor fills
 * the protected dictionaries for derived classes to wrap.
 * CalculateInitialApproximationOfTemperature sends inputs below -5.603 to the table and the rest
 * to InverseFunction, which the derived class assigns.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Converters;
using System.Collections.Generic;
namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types
{

    internal  abstract class TCT : TCConverter
    {
        private const double LOWER_TEMPERATURE = -260.0;
        private const double UPPER_TEMPERATURE = 400.0;

        /// <summary>
        /// This is the switch point between the table and InverseFunction. It falls between the
        /// table entries -5.61863 and -5.60296, the 70th and 71st values, and above the first
        /// inverse range's lower bound of -5.700.
        /// </summary>
        private const double LOWER_mV_THAT_INVERSE_IS_VALID = -5.603;

        private const double PRECISION = 0.1;

        private int DECIMAL_PLACES = 1;





        /// <summary>
        /// Registered for -300 to 0; the second ITS-90 reference array covers 0 to 450.
        /// </summary>
        private double[] tcT_ITS90_Reference_Coefficients_For_First_Range = new double[]
        {  0.0
          ,0.38748106364E-1
          ,0.44194434347E-4
          ,0.11844323105E-6
          ,0.20032973554E-7
          ,0.90138019559E-9
          ,0.22651156593E-10
          ,0.36071154205E-12
          ,0.38493939883E-14
          ,0.28213521925E-16
          ,0.14251594779E-18
          ,0.48768662286E-21
          ,0.10795539270E-23
          ,0.13945027062E-26
          ,0.79795153927E-30

        };

        private double[] tcT_ITS90_Reference_Coefficients_For_Second_Range = new double[]
        {  0.0
         ,0.38748106364E-1
         ,0.33292227880E-4
         ,0.20618243404E-6
         ,-0.21882256846E-8
         ,0.10996880928E-10
         ,-0.30815758772E-13
         ,0.4547913529E-16
         ,-0.27512901673e-19

    

        };

        /// <summary>
        /// The two inverse arrays are registered for -5.700 to 0 and for 0 to 21.0, in that order.
        /// </summary>
        private double[] tcT_ITS90_Inverse_Coefficients_For_First_Range = new double[]
        {  0.0
         ,0.25949192E2
         ,-0.21316967E0
         ,0.79018692E0
         ,0.42527777E0
         ,0.13304473E0
         ,0.20241446E-1
         ,0.12668171E-2



    

        };
        private double[] tcT_ITS90_Inverse_Coefficients_For_Second_Range = new double[]
        {  0.0
         ,0.25928E2
         ,-0.7602961E0
         ,0.4637791E-1
         ,-0.2165394E-2
         ,0.6048144E-4
         ,-0.7293422E-6 






    

        };


         protected Dictionary<IRange, double[]> tcT_ITS90_Reference_Coefficients = new Dictionary<IRange, double[]>();
         protected Dictionary<IRange, double[]> tcT_IPTS68_Reference_Coefficients = new Dictionary<IRange, double[]>();
         protected Dictionary<IRange, double[]> tcT_ITS90_Inverse_Coefficients = new Dictionary<IRange, double[]>();

         /// <summary>
         /// Holds 72 values rising from -6.25751 to -5.58715. It is passed with start -270.0 and
         /// step 1.0, so at one value per step the last lies at -199. Inputs below -6.25751 lie
         /// outside the table.
         /// </summary>
         private double[] tcTTableForTemperaturesBelowNegative200CelsiusDegreesNegative_ITS90 = 
            { -6.25751,-6.25631,-6.25476,-6.25287,-6.25068,-6.24820,-6.24543,-6.24240,-6.23911,-6.23556,-6.23177
              ,-6.22772,-6.22344,-6.21891,-6.21414,-6.20913,-6.20387,-6.19838,-6.19264,-6.18666,-6.18043,-6.17397
              ,-6.16726,-6.16031,-6.15312,-6.14569,-6.13801,-6.13011,-6.12196,-6.11358,-6.10497,-6.09613,-6.08706
              ,-6.07777,-6.06826,-6.05852,-6.04858,-6.03842,-6.02805,-6.01747,-6.00669,-5.99572,-5.98454,-5.97318
              ,-5.96162,-5.94988,-5.93795,-5.92585,-5.91356,-5.90111,-5.88848,-5.87568,-5.86271,-5.84958,-5.83629
              ,-5.82284,-5.80923,-5.79546,-5.78154,-5.76747,-5.75324,-5.73887,-5.72434,-5.70968,-5.69486,-5.67990
              ,-5.66480,-5.64955,-5.63416,-5.61863,-5.60296,-5.58715

            };

         private double[] tcT_IPTS68_Reference_Coefficients_For_First_Range = new double[]
         { 
             0.0
           ,0.3874077384E-1
           ,0.44123932482E-4
           ,0.114052384980E-6
           ,0.19974406568E-7
           ,0.90445401187E-9
           ,0.22766018504E-10
           ,0.3624740938E-12
           ,0.38648924201E-14
           ,0.28298678519E-16
           ,0.14281383349E-18
           ,0.48833254364E-21
           ,0.10803474683E-23
           ,0.13949291026E-26
           ,0.79795893156E-30

         };
         
         private double[] tcT_IPTS68_Reference_Coefficients_For_Second_Range = new double[]
        {  0.0
         ,0.3874077384E-1
         ,0.33190198092e-4
         ,0.20714183645e-6
         ,-0.21945834823e-8
         ,0.1103190055e-10
         ,-0.30927581898e-13
         ,0.45653337165e-16
         ,-0.27616878040e-19

    

        };

        /// <summary>
        /// The ITS-90 reference ranges meet at 0.0, so 0 lies on both; the range lookup in
        /// PicewisePoly decides which one applies there.
        /// </summary>
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = -300.0;


        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 0.0;
        private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = 0.0;
        private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 450.0;


        /// <summary>
        /// Inputs from -5.700 to -5.603 lie inside the first inverse range, but
        /// CalculateInitialApproximationOfTemperature sends them to the table because they are
        /// below the switch point.
        /// </summary>
        private const double FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90 = -5.700;

        private const double FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90 = 0.0;

        private const double SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90 = 0.0;
        private const double SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90 = 21.0;





        /// <summary>
        /// The IPTS-68 ranges have the same bounds as the ITS-90 ones: -300 to 0 and 0 to 450.
        /// </summary>
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = -300.0;


        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 0.0;
        private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = 0.0;
        private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 450.0;     

        /// <summary>
        /// Table-based inverse built in the constructor and used only for inputs below
        /// LOWER_mV_THAT_INVERSE_IS_VALID.
        /// </summary>
        private IMathFunction   InverseFunctionForTemperaturesBelowMinus200CelsiusDegrees;



         protected override  double CalculateInitialApproximationOfTemperature(double  mV)
        {
            // The comparison uses the tolerance 1e-05. For example, -6.0 is below -5.603 and goes
            // to the table, while 5.0 goes to InverseFunction and falls in its second range, 0 to
            // 21.0.
            if (mV.IsLessThan(LOWER_mV_THAT_INVERSE_IS_VALID, 1e-05))
                return InverseFunctionForTemperaturesBelowMinus200CelsiusDegrees.Evaluate(mV);
            else
                return InverseFunction.Evaluate(mV);
        }




        protected  TCT()
        {
            // TemperatureLimits starts at -260, but the table start is the literal -270.0 rather
            // than LOWER_TEMPERATURE, so the two must be changed separately.
            TemperatureLimits = new Range(LOWER_TEMPERATURE, UPPER_TEMPERATURE);
            InverseFunctionForTemperaturesBelowMinus200CelsiusDegrees = new TableFunctionInverse(tcTTableForTemperaturesBelowNegative200CelsiusDegreesNegative_ITS90, -270.0, 1.0);
            // The Initialize calls fill dictionaries that derived constructors read after this
            // body, so they must stay in this constructor.
            InitializeReferenceCoefficientsITS90();
            InitializeReferenceCoefficientsIPTS68();
            InitializeInverseCoefficientsITS90();
            _decimalPlaces = DECIMAL_PLACES;
        }

        private void InitializeInverseCoefficientsITS90()
        {
            PicewisePoly.AddRange(tcT_ITS90_Inverse_Coefficients, FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90, FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90, tcT_ITS90_Inverse_Coefficients_For_First_Range);
            PicewisePoly.AddRange(tcT_ITS90_Inverse_Coefficients, SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90, SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90, tcT_ITS90_Inverse_Coefficients_For_Second_Range);
        }

        private void InitializeReferenceCoefficientsIPTS68()
        {
            PicewisePoly.AddRange(tcT_IPTS68_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcT_IPTS68_Reference_Coefficients_For_First_Range);
            PicewisePoly.AddRange(tcT_IPTS68_Reference_Coefficients, SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcT_IPTS68_Reference_Coefficients_For_Second_Range);
        }

        private void InitializeReferenceCoefficientsITS90()
        {
            PicewisePoly.AddRange(tcT_ITS90_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcT_ITS90_Reference_Coefficients_For_First_Range);
            PicewisePoly.AddRange(tcT_ITS90_Reference_Coefficients, SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcT_ITS90_Reference_Coefficients_For_Second_Range);
        }

    }

}
