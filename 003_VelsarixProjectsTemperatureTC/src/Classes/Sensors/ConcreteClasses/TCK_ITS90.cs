/*
 * Type K thermocouple on ITS-90: selects the ITS-90 reference dictionary that TCK has already
 * filled. It also supplies the Gaussian-shaped correction that TCK adds above 0 °C.
 */
using System;
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
	internal class TCK_ITS90: TCK
	{
		private const double a0 = 0.1185976;
		private const double a1 = -0.0001183432;
		private const double a2 = 126.9686;
		
		internal TCK_ITS90()
		{
			ReferenceFunction = new PicewisePoly(tcK_ITS90_Reference_Coefficients);
			CalculateAdditionalTermForPositiveTemperatures = CalculateAdditionalTermForPositiveTemperatures_ITS90;
		}
		
		private double CalculateAdditionalTermForPositiveTemperatures_ITS90(double temperature)
		{
			// Computes a0 · exp(a1 · (t − a2)²). Because a1 is negative, the term peaks at a0 =
			// 0.1185976 mV when t = 126.9686 °C and falls off on both sides.
			return a0 * Math.Exp(a1 * Math.Pow(temperature - a2, 2));
		}
		
		public override string ConstructorString
		{
			get { return "TC-K|ITS-90"; }
		}
		
		public override string Name
		{
			get { return "TC-K / " + Scales[0]; }
		}
		
		public override string[] Scales
		{
			get { return new[] {"ITS-90", "IEC60584", "NIST MONOGRAPH 175"}; }
		}
	}
}
