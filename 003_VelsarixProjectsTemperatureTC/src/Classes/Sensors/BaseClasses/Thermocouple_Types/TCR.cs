/*
 * Models the type R thermocouple for derived scale classes. It registers piecewise ITS-90 and
 * IPTS-68 reference polynomials over temperature and an ITS-90 inverse polynomial over emf. The
 * constructor stores the caller's coefficients first, because each reference piece is combined
 * with them through Add before registration; the inverse pieces are registered unchanged. A
 * derived constructor, running afterwards, picks which dictionaries become ReferenceFunction and
 * InverseFunction. The Seebeck coefficient is the numerical slope of the forward conversion.
 */
using System.Collections.Generic;
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Converters;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types
{
	internal abstract class TCR: TCConverter
	{
		/// <summary>
		/// Accepted span of -50 to 1760 °C. It lies inside the polynomial pieces, which run from
		/// -55 to 1770 °C.
		/// </summary>
		private const double LOWER_TEMPERATURE = -50;
		private const double UPPER_TEMPERATURE = 1760;
		
		/// <summary>
		/// Step for the numerical derivative in CalculateSeebeckCoefficient.
		/// </summary>
		private const double PRECISION = 0.1;
		private const int DECIMAL_PLACES = 1;

		/// <summary>
		/// The ITS-90 reference is split into three temperature pieces meeting at 1064.18 and
		/// 1664.5 °C.
		/// </summary>
		private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = -55;
		private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 1064.18;
		private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = 1064.18;
		private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 1664.5;
		private const double THIRD_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = 1664.5;
		private const double THIRD_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 1770;

		/// <summary>
		/// The inverse is split into four emf pieces meeting at 1.923, 11.391 and 19.739 mV,
		/// together covering -0.3 to 21.2 mV.
		/// </summary>
		private const double FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90 = -0.3;
		private const double FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90 = 1.923;
		private const double SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90 = 1.923;
		private const double SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90 = 11.391;
		private const double THIRD_RANGE_LOWER_mV_BOUNDARY_ITS90 = 11.391;
		private const double THIRD_RANGE_UPPER_mV_BOUNDARY_ITS90 = 19.739;
		private const double FOURTH_RANGE_LOWER_mV_BOUNDARY_ITS90 = 19.739;
		private const double FOURTH_RANGE_UPPER_mV_BOUNDARY_ITS90 = 21.2;
		
		/// <summary>
		/// The IPTS-68 reference uses four pieces with different breaks, at 630.74, 1064.43 and
		/// 1665 °C. TCR_IPTS68 switches functions at the 1064.43 and 1665 breaks.
		/// </summary>
		private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = -55;
		private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 630.74;
		private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = 630.74;
		private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 1064.43;
		private const double THIRD_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = 1064.43;
		private const double THIRD_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 1665;
		private const double FOURTH_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = 1665;
		private const double FOURTH_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 1770;
		
		protected Dictionary<IRange, double[]> tcR_ITS90_Reference_Coefficients = new Dictionary<IRange, double[]>();
		
		private double[] tcR_ITS90_Reference_Coefficients_For_First_Range = {                                    0,  5.28961729765e-03,  1.39166589782e-05, -2.38855693017e-08,  3.56916001063e-11,
			                                                                                                     -4.62347666298e-14,  5.00777441034e-17, -3.73105886191e-20,  1.57716482367e-23, -2.81038625251e-27};
		private double[] tcR_ITS90_Reference_Coefficients_For_Second_Range = { 2.95157925316e+00, -2.52061251332e-03,  1.59564501865e-05, -7.64085947576e-09,  2.05305291024e-12, -2.93359668173e-16};
		private double[] tcR_ITS90_Reference_Coefficients_For_Third_Range = { 1.52232118209e+02, -2.68819888545e-01,  1.71280280471e-04, -3.45895706453e-08, -9.34633971046e-15};

		protected Dictionary<IRange, double[]> tcR_IPTS68_Reference_Coefficients = new Dictionary<IRange, double[]>();
		
		private double[] tcR_IPTS68_Reference_Coefficients_For_First_Range = { 0, 0.005289139,    1.391111e-05, -2.400524e-08,  3.620141e-11, -4.464502e-14, 3.849769e-17, -1.537264e-20};
		private double[] tcR_IPTS68_Reference_Coefficients_For_Second_Range = {-0.2641801, 0.008046868, 2.989229e-06, -2.687606e-10};
		/// <summary>
		/// The third and fourth IPTS-68 sets have coefficients of order unity. TCR_IPTS68 pairs
		/// this dictionary with argument-scaling helpers for those spans.
		/// </summary>
		private double[] tcR_IPTS68_Reference_Coefficients_For_Third_Range = {15.540414, 4.2357773, 0.014693087, -0.05221389};
		private double[] tcR_IPTS68_Reference_Coefficients_For_Fourth_Range = {20.416695, 0.66850914, -0.012301472, -0.0027861521};

		protected Dictionary<IRange, double[]> tcR_ITS90_Inverse_Coefficients = new Dictionary<IRange, double[]>();
		
		private double[] tcR_ITS90_Inverse_Coefficients_For_First_Range = { 0, 188.9138, -93.83529,	 130.68619, -227.0358, 351.45659, -389.539, 282.39471, -126.07281, 31.353611, -3.3187769 };
		private double[] tcR_ITS90_Inverse_Coefficients_For_Second_Range = { 13.34584505, 147.2644573, -18.44024844, 4.031129726, -0.624942836, 0.06468412046, -0.004458750426, 0.0001994710149, -5.31340179e-06, 6.481976217e-08 };
		private double[] tcR_ITS90_Inverse_Coefficients_For_Third_Range = { -81.99599416, 155.3962042, -8.342197663, 0.4279433549, -0.0119157791, 0.0001492290091 };
		private double[] tcR_ITS90_Inverse_Coefficients_For_Fourth_Range = { 34061.77836, -7023.729171, 558.2903813, -19.52394635, 0.2560740231 };

		/// <summary>
		/// Coefficients must be assigned before the Initialize calls, because the reference pieces
		/// read it. The three calls may run in any order, since each fills its own dictionary.
		/// </summary>
		protected TCR(double[] coefficients) {
			Coefficients = coefficients;
			TemperatureLimits = new Range(LOWER_TEMPERATURE, UPPER_TEMPERATURE);
			
			InitializeReferenceCoefficientsITS90();
			InitializeReferenceCoefficientsIPTS68();
			InitializeInverseCoefficientsITS90();
			
			_decimalPlaces = DECIMAL_PLACES;
		}
		
		/// <summary>
		/// Inverse pieces are registered without the constructor's coefficients.
		/// </summary>
		private void InitializeInverseCoefficientsITS90()
		{
			PicewisePoly.AddRange(tcR_ITS90_Inverse_Coefficients, FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90, FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90, tcR_ITS90_Inverse_Coefficients_For_First_Range);
			PicewisePoly.AddRange(tcR_ITS90_Inverse_Coefficients, SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90, SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90, tcR_ITS90_Inverse_Coefficients_For_Second_Range);
			PicewisePoly.AddRange(tcR_ITS90_Inverse_Coefficients, THIRD_RANGE_LOWER_mV_BOUNDARY_ITS90, THIRD_RANGE_UPPER_mV_BOUNDARY_ITS90, tcR_ITS90_Inverse_Coefficients_For_Third_Range);
			PicewisePoly.AddRange(tcR_ITS90_Inverse_Coefficients, FOURTH_RANGE_LOWER_mV_BOUNDARY_ITS90, FOURTH_RANGE_UPPER_mV_BOUNDARY_ITS90, tcR_ITS90_Inverse_Coefficients_For_Fourth_Range);
		}
		
		/// <summary>
		/// Each IPTS-68 piece is passed through Add(Coefficients) before registration, so the
		/// registered arrays depend on the coefficients given to the constructor.
		/// </summary>
		private void InitializeReferenceCoefficientsIPTS68()
		{
			PicewisePoly.AddRange(tcR_IPTS68_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcR_IPTS68_Reference_Coefficients_For_First_Range.Add(Coefficients));
			PicewisePoly.AddRange(tcR_IPTS68_Reference_Coefficients, SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcR_IPTS68_Reference_Coefficients_For_Second_Range.Add(Coefficients));
			PicewisePoly.AddRange(tcR_IPTS68_Reference_Coefficients, THIRD_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, THIRD_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcR_IPTS68_Reference_Coefficients_For_Third_Range.Add(Coefficients));
			PicewisePoly.AddRange(tcR_IPTS68_Reference_Coefficients, FOURTH_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, FOURTH_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcR_IPTS68_Reference_Coefficients_For_Fourth_Range.Add(Coefficients));
		}
		
		/// <summary>
		/// Same pattern for the three ITS-90 pieces.
		/// </summary>
		private void InitializeReferenceCoefficientsITS90()
		{
			PicewisePoly.AddRange(tcR_ITS90_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcR_ITS90_Reference_Coefficients_For_First_Range.Add(Coefficients));
			PicewisePoly.AddRange(tcR_ITS90_Reference_Coefficients, SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcR_ITS90_Reference_Coefficients_For_Second_Range.Add(Coefficients));
			PicewisePoly.AddRange(tcR_ITS90_Reference_Coefficients, THIRD_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, THIRD_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcR_ITS90_Reference_Coefficients_For_Third_Range.Add(Coefficients));
		}
		
		/// <summary>
		/// Slope of ConvertFromTemperatureTomV taken numerically with step 0.1. Because the method
		/// is virtual, in TCR_IPTS68 this goes through that class's per-range dispatch.
		/// </summary>
		public override double CalculateSeebeckCoefficient(double temperature)
		{
			return GenericFunctions.DeriveFunction(ConvertFromTemperatureTomV, temperature, PRECISION);
		}
	}
}
