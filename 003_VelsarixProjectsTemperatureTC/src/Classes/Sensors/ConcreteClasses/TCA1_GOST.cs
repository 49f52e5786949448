/*
 * Type A-1 thermocouple on the GOST R 8.585-2001 scale. It builds its reference and inverse
 * functions from dictionaries inherited from TCA1 and forms Name from the first entry of Scales.
 */
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
	internal class TCA1_GOST: TCA1
	{
		internal TCA1_GOST()
		{
			ReferenceFunction = new PicewisePoly(tcA1_GOST_Reference_Coefficients);
			InverseFunction = new PicewisePoly(tcA1_GOST_Inverse_Coefficients);
		}
		
		public override string ConstructorString
		{
			get { return "TC-A1|GOST"; }
		}
		
		public override string Name
		{
			get { return "TC-A1(TВР1) / " + Scales[0]; }
		}
		
		public override string[] Scales
		{
			get { return new[] {"GOST R 8.585 - 2001"}; }
		}
	}
}
