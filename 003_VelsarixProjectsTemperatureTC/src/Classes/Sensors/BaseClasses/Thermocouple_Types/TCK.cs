/*
 * Models the type K thermocouple's emf–temperature relation for derived classes, using ITS-90 and
 * IPTS-68 reference polynomials, an ITS-90 inverse polynomial and a table for the coldest
 * readings. The constructor fills the three coefficient dictionaries and builds both inverse
 * functions. A derived class must assign ReferenceFunction and the
 * CalculateAdditionalTermForPositiveTemperatures delegate in its own constructor, which runs
 * afterwards. Temperature to millivolts is the reference polynomial plus that delegate's term
 * above 0 °C. The emf-to-temperature estimate comes from the table below -5.891 mV and from the
 * inverse polynomial otherwise. The Seebeck coefficient is the numerical slope of the forward
 * conversion.
 */
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Converters;
using System;
using System.Collections.Generic;
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types
{
	/// <summary>
	/// Abstract: a concrete subclass decides which reference dictionary becomes ReferenceFunction
	/// and supplies the positive-temperature term. Nothing in this class reads the IPTS-68
	/// dictionary after filling it.
	/// </summary>
	internal abstract class TCK: TCConverter
	{
		/// <summary>
		/// Copied into the base field _decimalPlaces at the end of the constructor. It is an
		/// instance field rather than a constant, but nothing here changes it.
		/// </summary>
		private int DECIMAL_PLACES = 1;

		/// <summary>
		/// Accepted span of -270 to 1370 °C, stored as TemperatureLimits. It is narrower than the
		/// reference polynomial pieces below, which run from -300 to 1380 °C.
		/// </summary>
		private const double LOWER_TEMPERATURE = -270;
		private const double UPPER_TEMPERATURE = 1370;
		
		/// <summary>
		/// Switch point between the inverse polynomial and the table. The table's last entries,
		/// -5.89140 and -5.87605, bracket this value.
		/// </summary>
		private const double LOWER_mV_THAT_INVERSE_IS_VALID = -5.891;
		
		/// <summary>
		/// Step handed to the numerical derivative in CalculateSeebeckCoefficient.
		/// </summary>
		private const double PRECISION = 0.1;

		/// <summary>
		/// Both reference pieces meet at 0 °C. Which piece serves exactly 0 is decided inside
		/// PicewisePoly.
		/// </summary>
		private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = -300.0;
		private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 0.0;
		private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = 0.0;
		private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 1380.0;

		/// <summary>
		/// Inverse pieces in millivolts meet at 0 and 20.644 mV. The first piece starts at -5.915
		/// mV, below the -5.891 mV switch point, so every reading not sent to the table still falls
		/// inside a polynomial piece.
		/// </summary>
		private const double FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90 = -5.915;
		private const double FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90 = 0.0;
		private const double SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90 = 0.0;
		private const double SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90 = 20.644;
		private const double THIRD_RANGE_LOWER_mV_BOUNDARY_ITS90 = 20.644;
		private const double THIRD_RANGE_UPPER_mV_BOUNDARY_ITS90 = 55.0;
		
		private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = -300.0;
		private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 0.0;
		
		private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = 0.0;
		private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 1380.0;

		/// <summary>
		/// Invoked by ConvertFromTemperatureTomV for every temperature above 0, so a derived
		/// constructor must assign it before the first conversion.
		/// </summary>
		protected Func<double, double> CalculateAdditionalTermForPositiveTemperatures;
		/// <summary>
		/// Table-based inverse for readings under -5.891 mV. It is built in the constructor from
		/// the table field below.
		/// </summary>
		private IMathFunction InverseFunctionForTemperaturesBelowMinus200CelsiusDegrees;
		
		/// <summary>
		/// Filled by InitializeReferenceCoefficientsITS90 with two temperature pieces. Derived
		/// classes wrap this dictionary in a PicewisePoly.
		/// </summary>
		protected Dictionary<IRange, double[]> tcK_ITS90_Reference_Coefficients = new Dictionary<IRange, double[]>();
		
		private double[] tcK_ITS90_Reference_Coefficients_For_First_Range = {                                    0,  3.9450128025e-2,  2.36223735980e-05, -3.28589067840e-07, -4.99048287770e-09,
			                                                                                                 -6.75090591730e-11, -5.74103274280e-13, -3.10888728940e-15, -1.04516093650e-17, -1.98892668780e-20, -1.63226974860e-23};

		private double[] tcK_ITS90_Reference_Coefficients_For_Second_Range = { -1.76004136860e-02,  3.89212049750e-02,  1.85587700320e-05, -9.94575928740e-08,  3.18409457190e-10,
			                                                                                                 -5.60728448890e-13,  5.60750590590e-16, -3.20207200030e-19,  9.71511471520e-23, -1.21047212750e-26};

		protected Dictionary<IRange, double[]> tcK_IPTS68_Reference_Coefficients = new Dictionary<IRange, double[]>();
		
		private double[] tcK_IPTS68_Reference_Coefficients_For_First_Range = {                                    0,  3.9475433139e-2,  2.74652511380e-05, -1.65654067160e-07, -1.51909123920e-09,
			                                                                                                 -2.45816709240e-11, -2.47579178160e-13, -1.55852761730e-15, -5.97299212550e-18, -1.26888012160e-20, -1.13827973740e-23};
		
		private double[] tcK_IPTS68_Reference_Coefficients_For_Second_Range = {                                    -1.85330632730e-02,  3.89183446120e-02, 1.66451543560e-05, -7.87023744480e-08,  2.28357855570e-10,
			                                                                                                 -3.57002312580e-13,  2.99329091360e-16, -1.28498487980e-19,  2.22399743360e-23};

		protected Dictionary<IRange, double[]> tcK_ITS90_Inverse_Coefficients = new Dictionary<IRange, double[]>();
		
		private double[] tcK_ITS90_Inverse_Coefficients_For_First_Range = {                    0,  25.173462, -1.1662878, -1.0833638, -0.8977354, -0.37342377, -0.086632643, -0.010450598,  -0.00051920577 };
		private double[] tcK_ITS90_Inverse_Coefficients_For_Second_Range = { 0,  25.08355,  0.07860106, -0.2503131,  0.0831527, -0.01228034,  0.0009804036, -4.41303e-05,   1.057734e-06, -1.052755e-08 };
		private double[] tcK_ITS90_Inverse_Coefficients_For_Third_Range = { -131.8058,  48.30222, -1.646031,  0.05464731, -0.0009650715,  8.802193e-06, -3.11081e-08 };
		
		/// <summary>
		/// Emf values in mV for the coldest end. The constructor passes -270 and 1 with it, the
		/// same pattern TCU_IPTS68 uses for start temperature and step. Read that way, the 72
		/// entries line up with -270 through -199 °C, so entry 70 (-5.89140) sits at -200 °C.
		/// </summary>
		private double[] tcKTableForTemperaturesBelowNegative200CelsiusDegreesNegative_ITS90 = new[] { -6.45774, -6.45692, -6.45592, -6.45475, -6.45339,
		                                                                                               -6.45183, -6.45009, -6.44815, -6.44600, -6.44365,
		                                                                                               -6.44109, -6.43832, -6.43534, -6.43214, -6.42873,
		                                                                                               -6.42509, -6.42124, -6.41717, -6.41287, -6.40835,
		                                                                                               -6.40361, -6.39864, -6.39345, -6.38803, -6.38239,
		                                                                                               -6.37652, -6.37043, -6.36412, -6.35758, -6.35081,
		                                                                                               -6.34383, -6.33662, -6.32919, -6.32154, -6.31366,
		                                                                                               -6.30557, -6.29726, -6.28873, -6.27998, -6.27102,
		                                                                                               -6.26184, -6.25244, -6.24284, -6.23302, -6.22299,
		                                                                                               -6.21275, -6.20230, -6.19164, -6.18077, -6.16970,
		                                                                                               -6.15842, -6.14694, -6.13526, -6.12337, -6.11129,
		                                                                                               -6.09900, -6.08652, -6.07383, -6.06095, -6.04788,
		                                                                                               -6.03461, -6.02114, -6.00749, -5.99364, -5.97960,
		                                                                                               -5.96537, -5.95095, -5.93634, -5.92155, -5.90657,
		                                                                                               -5.89140, -5.87605 };
		
		/// <summary>
		/// Produces only the starting estimate for an emf. The table is chosen strictly below
		/// -5.891 mV, so -5.891 itself goes to the polynomial. Example: -6.0 mV is handled by the
		/// table, while -3.0 mV falls in the polynomial's first piece.
		/// </summary>
		protected override double CalculateInitialApproximationOfTemperature(double mV)
		{
			if (mV.IsLessThan(LOWER_mV_THAT_INVERSE_IS_VALID))
				return InverseFunctionForTemperaturesBelowMinus200CelsiusDegrees.Evaluate(mV);
			
			return InverseFunction.Evaluate(mV);
		}
		
		/// <summary>
		/// The delegate's correction is added only for temperatures strictly above 0, so 0 °C and
		/// below use the bare reference polynomial. Example with TCK_ITS90: at 126.9686 °C the
		/// exponent is zero, so 0.1185976 mV is added.
		/// </summary>
		public override double ConvertFromTemperatureTomV(double value)
		{
			double result = ReferenceFunction.Evaluate(value);
            if (value.IsGreaterThan(0))
            	result += CalculateAdditionalTermForPositiveTemperatures(value);
            
            return result;
		}

		/// <summary>
		/// Field initializers have already created the coefficient arrays and the empty
		/// dictionaries. InverseFunction is constructed before its dictionary is filled, and the
		/// three Initialize calls then register the pieces. ReferenceFunction stays unset here
		/// because the derived constructor, which runs after this one, picks the scale.
		/// </summary>
		protected TCK()
		{
			TemperatureLimits = new Range(LOWER_TEMPERATURE, UPPER_TEMPERATURE);
			
			InverseFunction = new PicewisePoly(tcK_ITS90_Inverse_Coefficients);
			InverseFunctionForTemperaturesBelowMinus200CelsiusDegrees = new TableFunctionInverse(tcKTableForTemperaturesBelowNegative200CelsiusDegreesNegative_ITS90, LOWER_TEMPERATURE, 1);
			
			InitializeReferenceCoefficientsITS90();
			InitializeReferenceCoefficientsIPTS68();
			InitializeInverseCoefficientsITS90();

			_decimalPlaces = DECIMAL_PLACES;
		}
		
		/// <summary>
		/// Slope of emf against temperature, taken numerically from ConvertFromTemperatureTomV with
		/// step PRECISION. It therefore includes the positive-temperature correction.
		/// </summary>
		public override double CalculateSeebeckCoefficient(double temperature)
		{
			return GenericFunctions.DeriveFunction(ConvertFromTemperatureTomV, temperature, PRECISION);
		}
		
		/// <summary>
		/// Registers three emf pieces: -5.915 to 0, 0 to 20.644 and 20.644 to 55 mV.
		/// </summary>
		private void InitializeInverseCoefficientsITS90()
		{
			PicewisePoly.AddRange(tcK_ITS90_Inverse_Coefficients, FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90, FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90, tcK_ITS90_Inverse_Coefficients_For_First_Range);
			PicewisePoly.AddRange(tcK_ITS90_Inverse_Coefficients, SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90, SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90, tcK_ITS90_Inverse_Coefficients_For_Second_Range);
			PicewisePoly.AddRange(tcK_ITS90_Inverse_Coefficients, THIRD_RANGE_LOWER_mV_BOUNDARY_ITS90, THIRD_RANGE_UPPER_mV_BOUNDARY_ITS90, tcK_ITS90_Inverse_Coefficients_For_Third_Range);
		}
		
		/// <summary>
		/// IPTS-68 reference pieces for -300 to 0 and 0 to 1380 °C.
		/// </summary>
		private void InitializeReferenceCoefficientsIPTS68()
		{
			PicewisePoly.AddRange(tcK_IPTS68_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcK_IPTS68_Reference_Coefficients_For_First_Range);
			PicewisePoly.AddRange(tcK_IPTS68_Reference_Coefficients, SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcK_IPTS68_Reference_Coefficients_For_Second_Range);
		}
		
		/// <summary>
		/// ITS-90 reference pieces over the same two temperature spans.
		/// </summary>
		private void InitializeReferenceCoefficientsITS90()
		{
			PicewisePoly.AddRange(tcK_ITS90_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcK_ITS90_Reference_Coefficients_For_First_Range);
			PicewisePoly.AddRange(tcK_ITS90_Reference_Coefficients, SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcK_ITS90_Reference_Coefficients_For_Second_Range);
		}
	}
}
