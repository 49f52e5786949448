using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
	/// <summary>
	/// TC de clase A-2 conforme a las funciones definidas en la escala GOST R 8.585 - 2001.
	/// </summary>
	internal class TCA2_GOST : TCA2
	{
		/// <summary>
		/// Inicializa una nueva instancia de la clase TCA2_GOST.
		/// </summary>
		internal TCA2_GOST()
		{
			// Both directions use GOST tables; no limits are set in this constructor.
			ReferenceFunction = new PicewisePoly(tcA2_GOST_Reference_Coefficients);
			InverseFunction = new PicewisePoly(tcA2_GOST_Inverse_Coefficients);
		}

		/// <summary>
		/// Constructor con el que se puede generar un nuevo TC de clase A2 conforme al GOST.
		/// </summary>
		public override string ConstructorString
		{
			get { return "TC-A2|GOST"; }
		}

		/// <summary>
		/// Nombre del TC.
		/// </summary>
		public override string Name
		{
			// The Cyrillic designation in the name is kept as written and is part of the displayed
			// name.
			get { return "TC-A2(TВР2) / " + Scales[0]; }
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
