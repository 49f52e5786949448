/*
 * Base for TCN converters. Like the other types, it builds range-keyed ITS-90 and IPTS-68
 * reference dictionaries and a three-piece ITS-90 inverse dictionary, and it sets accepted limits
 * of -260 to 1300 and one decimal place. It also builds a second, table-based inverse and
 * overrides the starting-guess step: readings below -3.990 mV take their guess from the table, and
 * all other readings use InverseFunction. TCConverter's Newton-Raphson refinement then runs on
 * either guess. The table inverse is built in this constructor, while a subclass assigns
 * InverseFunction.
 */
using System;
using System.Collections.Generic;

using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Converters;
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types
{
    abstract class TCN:TCConverter
    {
        private const int DECIMAL_PLACES = 1;

        private const double LOWER_TEMPERATURE = -260;
        private const double UPPER_TEMPERATURE = 1300;
        /// <summary>
        /// A table-based inverse used only for starting guesses below
        /// LOWER_mV_THAT_INVERSE_IS_VALID; the polynomial InverseFunction handles every other
        /// reading.
        /// </summary>
        private IMathFunction InverseFunctionForTemperaturesBelowMinus200CelsiusDegrees;
        /// <summary>
        /// This threshold lies inside the first inverse piece (-4 to 0). Readings from -4 up to
        /// just below -3.990 therefore use the table even though a polynomial piece covers them.
        /// </summary>
        private const double LOWER_mV_THAT_INVERSE_IS_VALID = -3.990;

        //Boundaries definitions
        private const double PRECISION = 0.1;
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = -300;
        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = -0.1;
        private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = -0.1;
        /// <summary>
        /// The reference pieces meet at -0.1 and span -300 to 1380, which is wider than the
        /// accepted limits of -260 to 1300.
        /// </summary>
        private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 1380;


        private const double FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90 = -4;
        private const double FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90 = 0.000;
        private const double SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90 = 0.000;
        private const double SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90 = 20.613;
        private const double THIRD_RANGE_LOWER_mV_BOUNDARY_ITS90 = 20.613;
        /// <summary>
        /// The three inverse pieces meet at 0 and 20.613 and span -4 to 47.6 mV.
        /// </summary>
        private const double THIRD_RANGE_UPPER_mV_BOUNDARY_ITS90 = 47.6;

        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = -300;
        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = -0.1;
        private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = -0.1;
        private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 1380;

        //Inner tables
        private double[] tcN_ITS90_Reference_Coefficients_For_First_Range = new double[]{0.000 ,0.026159105962, 1.0957484228e-05, -9.3841111554e-08, -4.6412039759e-11, -2.6303357716e-12, -2.2653438003e-14, -7.6089300791e-17, -9.3419667835e-20};
        private double[] tcN_ITS90_Reference_Coefficients_For_Second_Range =new double[] { 0.000, 0.025929394601, 1.571014188e-05, 4.3825627237e-08, -2.5261169794e-10, 6.4311819339e-13, -1.0063471519e-15, 9.9745338992e-19, -6.0863245607e-22, 2.0849229339e-25, -3.0682196151e-29 };



        private double[] tcN_ITS90_Inverse_Coefficients_For_First_Range = new double[] { 0.000 ,38.436847,1.1010485,5.2229312 ,7.2060525,5.8488586 ,2.7754916 ,0.77075166 ,0.11582665 ,0.0073138868 };
        private double[] tcN_ITS90_Inverse_Coefficients_For_Second_Range = new double[] { 0.000, 38.6896, -1.08267,0.0470205 ,-0.00000212169 ,-0.000117272,0.0000053928 ,-0.0000000798156 };
        private double[] tcN_ITS90_Inverse_Coefficients_For_Third_Range = new double[] { 19.72485,33.00943,-0.3915159,0.009855391,-0.0001274371,0.0000007767022 };
        /// <summary>
        /// The values rise steadily from -4.34514 to -3.98038. The last two entries straddle the
        /// -3.990 threshold, so the table reaches the point where the polynomial takes over.
        /// </summary>
        private double[] tcNTableForTemperaturesBelowNegative200CelsiusDegreesNegative_ITS90 = new double[] {-4.34514, -4.34474, -4.34423, -4.34359, -4.34284, -4.34196, -4.34096, -4.33984, -4.33858, -4.3372, -4.33569, -4.33405, -4.33228, -4.33037, -4.32833, -4.32616, -4.32385, -4.32141, -4.31883, -4.31611, -4.31325, -4.31025, -4.30712, -4.30384, -4.30043, -4.29687, -4.29317, -4.28933, -4.28535, -4.28123, -4.27697, -4.27256, -4.26801, -4.26332, -4.25848, -4.25351, -4.24839, -4.24312, -4.23772, -4.23217, -4.22648, -4.22064, -4.21467, -4.20855, -4.20229, -4.19588, -4.18934, -4.18265, -4.17582, -4.16885, -4.16174, -4.15449, -4.1471, -4.13956, -4.13189, -4.12408, -4.11613, -4.10804, -4.09981, -4.09144, -4.08293, -4.07429, -4.06551, -4.05659, -4.04754, -4.03835, -4.02902, -4.01956, -4.00997, -4.00024, -3.99038, -3.98038 };

        private double[] tcN_IPTS68_Reference_Coefficients_For_First_Range = new double[] { 0.000, 0.026153540164, 1.0933114132e-05, -9.391712847e-08, -5.3592739285e-11, -2.7406835184e-12, -2.3370710645e-14, -7.825068106e-17, -9.5885491371e-20 };
        private double[] tcN_IPTS68_Reference_Coefficients_For_Second_Range = new double[] { 0.000, 0.025897798582, 1.6656127713e-05, 3.1234962101e-08, -1.7248130773e-10, 3.652666592e-13, -4.4390833504e-16, 3.1553382729e-19, -1.2150879468e-22, 1.9557197559e-26 };

        //Reference collections
        protected Dictionary<IRange, double[]> tcN_ITS90_Reference_Coefficients = new Dictionary<IRange, double[]>();
        protected Dictionary<IRange, double[]> tcN_IPTS68_Reference_Coefficients = new Dictionary<IRange, double[]>();
        protected Dictionary<IRange, double[]> tcN_ITS90_Inverse_Coefficients = new Dictionary<IRange, double[]>();

        /// <summary>
        /// The table inverse does not depend on the dictionaries, so it can be built before them.
        /// InverseFunction stays unset until a subclass constructor assigns it.
        /// </summary>
        protected TCN()
        {

            TemperatureLimits = new Range(LOWER_TEMPERATURE, UPPER_TEMPERATURE);
            InverseFunctionForTemperaturesBelowMinus200CelsiusDegrees = new TableFunctionInverse(tcNTableForTemperaturesBelowNegative200CelsiusDegreesNegative_ITS90, -270.0, 1);
            InitializeReferenceCoefficientsITS90();
            InitializeReferenceCoefficientsIPTS68();
            InitializeInverseCoefficientsITS90();
            _decimalPlaces = DECIMAL_PLACES;
        }

        /// <summary>
        /// Chooses the source of the Newton-Raphson starting point by the size of the mV reading.
        /// For example, -4.2 and -3.995 go to the table, while -3.5 goes to the polynomial
        /// InverseFunction.
        /// </summary>
        protected override double CalculateInitialApproximationOfTemperature(double mV)
        {
            // The comparison passes a tolerance of 0.00001 to IsLessThan, so readings at the
            // threshold are handled by that helper's rule.
            if (FloatingPointExtensions.IsLessThan(mV, LOWER_mV_THAT_INVERSE_IS_VALID, 0.00001))
                return InverseFunctionForTemperaturesBelowMinus200CelsiusDegrees.Evaluate(mV);
            else
                return InverseFunction.Evaluate(mV);
        }

        #region "Creation of collections"
        private void InitializeInverseCoefficientsITS90()
        {
            // The mV pieces are added in ascending order, and each lower bound repeats the
            // previous piece's upper bound.
            PicewisePoly.AddRange(tcN_ITS90_Inverse_Coefficients, FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90, FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90, tcN_ITS90_Inverse_Coefficients_For_First_Range);
            PicewisePoly.AddRange(tcN_ITS90_Inverse_Coefficients, SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90, SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90, tcN_ITS90_Inverse_Coefficients_For_Second_Range);
            PicewisePoly.AddRange(tcN_ITS90_Inverse_Coefficients, THIRD_RANGE_LOWER_mV_BOUNDARY_ITS90, THIRD_RANGE_UPPER_mV_BOUNDARY_ITS90, tcN_ITS90_Inverse_Coefficients_For_Third_Range);

        }
        private void InitializeReferenceCoefficientsIPTS68()
        {
            PicewisePoly.AddRange(tcN_IPTS68_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcN_IPTS68_Reference_Coefficients_For_First_Range);
            PicewisePoly.AddRange(tcN_IPTS68_Reference_Coefficients, SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcN_IPTS68_Reference_Coefficients_For_Second_Range);
        }

        /// <summary>
        /// Both reference pieces go into the ITS-90 dictionary, split at -0.1.
        /// </summary>
        private void InitializeReferenceCoefficientsITS90()
        {
            PicewisePoly.AddRange(tcN_ITS90_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcN_ITS90_Reference_Coefficients_For_First_Range);
            PicewisePoly.AddRange(tcN_ITS90_Reference_Coefficients, SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcN_ITS90_Reference_Coefficients_For_Second_Range);
        }

        #endregion
    }
}
