using System;
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
	/// <summary>
	/// TC de clase K conforme a las funciones definidas en la escala GOST R 8.585 - 2001.
	/// </summary>
	internal class TCK_GOST : TCK
	{
		/// <summary>
		/// These are the parameters of a Gaussian term added to the reference emf at non-negative
		/// temperatures: amplitude a0, width factor a1, centre a2 in °C.
		/// </summary>
		private const double a0 = 0.1185976;
		private const double a1 = -0.0001183432;
		private const double a2 = 126.9686;

		/// <summary>
		/// Inicializa una nueva instancia de la clase TCK_GOST con los parámetros especificados. Este constructor se
		/// utiliza para inicializar un nuevo objeto de la clase TCK según los coeficientes que representan la función de
		/// Seebeck definida en las GOST 8.585 - 2001.
		/// </summary>
		internal TCK_GOST()
		{
			// Operating limits are -270 to 1372 °C.
			TemperatureLimits = new Range(-270, 1372);
			// The reference is the ITS-90 table; the GOST variant differs only through the added
			// term wired below. No inverse function is set here.
			ReferenceFunction = new PicewisePoly(tcK_ITS90_Reference_Coefficients);
			CalculateAdditionalTermForPositiveTemperatures = CalculateAdditionalTermForPositiveTemperatures_ITS90;
		}

		/// <summary>
		/// Calcula el término que se debe agregar a la función de referencia cuando la temperatura es superior o igual
		/// que cero &#176;C para obtener la f.e.m. desde la escala GOST 8.585 - 2001.
		/// </summary>
		/// <param name="temperature">Es la temperatura en &#176;C que se pretende convertir a f.e.m.</param>
		/// <returns>Retorna un valor real.</returns>
		private double CalculateAdditionalTermForPositiveTemperatures_ITS90(double temperature)
		{
			// The term peaks at a0 when the temperature equals a2, about 126.97 °C, and decays
			// away from it; at 0 °C it is a0·exp(a1·126.9686²).
			return a0 * Math.Exp(a1 * Math.Pow(temperature - a2, 2));
		}

		/// <summary>
		/// Constructor con el que se puede generar un nuevo TC de TipoK conforme al GOST R.
		/// </summary>
		public override string ConstructorString
		{
			get { return "TC-K|GOST"; }
		}

		/// <summary>
		/// Nombre del TC.
		/// </summary>
		public override string Name
		{
			get { return "TC-K(ТХА) / " + Scales[0]; }
		}

		/// <summary>
		/// Escala a las que se encuentra referenciada el TC.
		/// </summary>
		public override string[] Scales
		{
			get { return new string[1] { "GOST R 8.585 - 2001" }; }
		}
	}
}
