using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
	/// <summary>
	/// TC de clase J conforme a las funciones definidas en la escala ITS-90.
	/// </summary>
	internal class TCJ_ITS90 : TCJ
	{
		/// <summary>
		/// Inicializa una nueva instancia de la clase TCJ_ITS90.
		/// </summary>
		internal TCJ_ITS90()
		{
			// No inverse coefficients or temperature limits are set here; they come from the base
			// class tables.
			ReferenceFunction = new PicewisePoly(tcJ_ITS90_Reference_Coefficients);
			InverseFunction = new PicewisePoly(tcJ_ITS90_Inverse_Coefficients);
		}

		/// <summary>
		/// Constructor con el que se puede generar un nuevo TC de clase J conforme al ITS-90.
		/// </summary>
		public override string ConstructorString
		{
			// This must stay in sync with the factory codes so the converter can be rebuilt from
			// it.
			get { return "TC-J|ITS-90"; }
		}

		/// <summary>
		/// Nombre del TC.
		/// </summary>
		public override string Name
		{
			get { return "TC-J / " + Scales[0]; }
		}

		/// <summary>
		/// Escala a las que se encuentra referenciada el TC.
		/// </summary>
		public override string[] Scales
		{
			get { return new string[3] { "ITS-90", "IEC60584", "NIST MONOGRAPH 175" }; }
		}
	}
}
