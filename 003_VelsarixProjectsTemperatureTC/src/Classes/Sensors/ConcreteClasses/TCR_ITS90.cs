/*
 * Type R thermocouple on ITS-90: chooses the ITS-90 reference and inverse dictionaries that TCR
 * filled in its constructor, to which it passes the caller's coefficients.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
	internal class TCR_ITS90: TCR
	{
		internal TCR_ITS90(double[] coefficients): base(coefficients)
		{
			ReferenceFunction = new PicewisePoly(tcR_ITS90_Reference_Coefficients);
			InverseFunction = new PicewisePoly(tcR_ITS90_Inverse_Coefficients);
		}
		
		public override string ConstructorString
		{
			get { return "TC-R|ITS-90"; }
		}
		
		public override string Name
		{
			get { return "TC-R / " + Scales[0]; }
		}
		
		public override string[] Scales
		{
			get { return new[] {"ITS-90", "IEC60584", "NIST MONOGRAPH 175"}; }
		}
	}
}
