/*
 * Type N thermocouple on the GOST scale, reusing TCN's ITS-90 dictionaries for both conversion
 * directions.
 */
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
	internal class TCN_GOST: TCN
	{
		internal TCN_GOST()
		{
			// Replaces whatever limits the base constructor set with -270 to 1300 °C.
			TemperatureLimits = new Range(-270, 1300);
			ReferenceFunction = new PicewisePoly(tcN_ITS90_Reference_Coefficients);
			InverseFunction = new PicewisePoly(tcN_ITS90_Inverse_Coefficients);
		}
		
		public override string ConstructorString
		{
			get { return "TC-N|GOST"; }
		}
		
		public override string Name
		{
			get { return "TC-N(ТНН) / " + Scales[0]; }
		}
		
		public override string[] Scales
		{
			get { return new[] {"GOST R 8.585 - 2001"}; }
		}
	}
}
