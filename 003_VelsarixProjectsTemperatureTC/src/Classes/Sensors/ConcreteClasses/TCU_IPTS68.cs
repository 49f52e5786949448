/*
 * Type U thermocouple defined by an emf table rather than polynomials. The same table, starting at
 * -200 °C in 10 °C steps, backs both the forward lookup and the inverse search.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
	internal class TCU_IPTS68: TCU
	{
		private const double TEMPERATURE_DELTA = 10;
		/// <summary>
		/// Index of the 0.00 mV entry: -200 + 20 × 10 = 0 °C. Only the direct function is given
		/// this index.
		/// </summary>
		private const int ZERO_INDEX = 20;
		
		/// <summary>
		/// 82 values in mV spanning -200 to 610 °C in 10 °C steps. For example, index 5 (-4.69) is
		/// -150 °C. The last entry lies past the 600 °C limit.
		/// </summary>
		private double[] tcUTable = {-5.70,  -5.51,  -5.32,  -5.12,  -4.91,  -4.69,  -4.46,  -4.21,
		                             -3.95,  -3.68,  -3.40,  -3.11,  -2.81,  -2.50,  -2.18,  -1.85,
		                             -1.50,  -1.14,  -0.77,  -0.39,  00.00,  00.40,  00.80,  01.21,
		                             01.63,  02.05,  02.48,  02.91,  03.35,  03.80,  04.25,  04.71,
		                             05.18,  05.65,  06.13,  06.62,  07.12,  07.63,  08.15,  08.67,
		                             09.20,  09.74,  10.29,  10.85,  11.41,  11.98,  12.55,  13.13,
		                             13.71,  14.30,  14.90,  15.50,  16.10,  16.70,  17.31,  17.92,
		                             18.53,  19.14,  19.76,  20.38,  21.00,  21.62,  22.25,  22.88,
		                             23.51,  24.15,  24.79,  25.44,  26.09,  26.75,  27.41,  28.08,
		                             28.75,  29.43,  30.11,  30.80,  31.49,  32.19,  32.89,  33.60,
		                             34.31,  35.02};
			
		internal TCU_IPTS68()
		{
			ReferenceFunction = new TableFunctionDirect(tcUTable, LOWER_TEMPERATURE, TEMPERATURE_DELTA, ZERO_INDEX);
			InverseFunction = new TableFunctionInverse(tcUTable, LOWER_TEMPERATURE, TEMPERATURE_DELTA);
		}
		
		public override string ConstructorString
		{
			get { return "TC-U"; }
		}
		
		public override string Name
		{
			get { return "TC-U / " + Scales[0]; }
		}
		
		public override string[] Scales
		{
			get { return new[] {"DIN-43710"}; }
		}
	}
}
