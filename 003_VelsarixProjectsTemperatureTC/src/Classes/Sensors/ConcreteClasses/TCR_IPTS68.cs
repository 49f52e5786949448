/*
 * Type R thermocouple on IPTS-68, with the forward conversion split by temperature. Up to 1064.43
 * °C it defers to the base conversion using the plain piecewise reference. Above that, it uses two
 * functions over the same dictionary that are given rescaled arguments. Emf to temperature uses
 * the ITS-90 inverse dictionary.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
	internal class TCR_IPTS68: TCR
	{
		private IMathFunction ReferenceFunctionForTemperaturesBetween1064to1665CelsiusDegrees;
		private IMathFunction ReferenceFunctionForTemperaturesAbove1665CelsiusDegrees;

		internal TCR_IPTS68(double[] coefficients): base(coefficients)
		{
			ReferenceFunction = new PicewisePoly(tcR_IPTS68_Reference_Coefficients);
			
			ReferenceFunctionForTemperaturesBetween1064to1665CelsiusDegrees = new PicewisePolyWithEspecialSearchOfRange(tcR_IPTS68_Reference_Coefficients, CalculateArgumentToReferenceFunctionForTemperaturesBetween1064To1665CelsiusDegrees);
			ReferenceFunctionForTemperaturesAbove1665CelsiusDegrees = new PicewisePolyWithEspecialSearchOfRange(tcR_IPTS68_Reference_Coefficients, CalculateArgumentToReferenceFunctionForTemperaturesAbove1665CelsiusDegrees);

			InverseFunction = new PicewisePoly(tcR_ITS90_Inverse_Coefficients);
		}
		
		public override double ConvertFromTemperatureTomV(double temperature)
		{
			// Bounds are inclusive, so 1064.43 °C still takes the base path and 1665 °C goes to
			// the middle function.
			if (temperature.IsLessOrEqualThan(1064.43))
				return base.ConvertFromTemperatureTomV(temperature);
			
			else if (temperature.IsLessOrEqualThan(1665))
				return ReferenceFunctionForTemperaturesBetween1064to1665CelsiusDegrees.Evaluate(temperature);
			
			return ReferenceFunctionForTemperaturesAbove1665CelsiusDegrees.Evaluate(temperature);
		}
		
		/// <summary>
		/// Maps 1064.43–1665 °C to roughly -1.0 to 1.0. For example, 1200 °C gives (1200 − 1365) /
		/// 300 = -0.55.
		/// </summary>
		private double CalculateArgumentToReferenceFunctionForTemperaturesBetween1064To1665CelsiusDegrees(double originalArgument)
		{
			return (originalArgument - 1365) / 300;
		}
		
		/// <summary>
		/// Maps 1665–1770 °C to -1.0 to 1.1. For example, 1740 °C gives (1740 − 1715) / 50 = 0.5.
		/// </summary>
		private double CalculateArgumentToReferenceFunctionForTemperaturesAbove1665CelsiusDegrees(double originalArgument)
		{
			return (originalArgument - 1715) / 50;
		}
		
		public override string ConstructorString
		{
			get { return "TC-R|IPTS-68"; }
		}
		
		public override string Name
		{
			get { return "TC-R / " + Scales[0]; }
		}
		
		public override string[] Scales
		{
			get { return new[] {"IPTS-68", "NIST MONOGRAPH 125"}; }
		}
	}
}
