using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
	/// <summary>
	/// TC de clase S conforme a las funciones definidas en la escala IPTS-68.
	/// </summary>
	internal class TCS_IPTS68 
		: TCS
	{
		/// <summary>
		/// Representa a la función de referencia la cual sirve para realizar la conversión correspondiente a los TC
		/// de clase S para temperaturas entre 1064 &#176;C y 1665 &#176;C.
		/// </summary>
		private IMathFunction ReferenceFunctionForTemperaturesBetween1064to1665CelsiusDegrees;

		/// <summary>
		/// Representa a la función de referencia la cual sirve para realizar la conversión correspondiente a los TC
		/// de clase S para temperaturas mayores a 1665 &#176;C.
		/// </summary>
		private IMathFunction ReferenceFunctionForTemperaturesAbove1665CelsiusDegrees;

		/// <summary>
		/// Inicializa una nueva instancia de la clase TCS_IPTS68 con los parámetros especificados. Este constructor
		/// se utiliza para inicializar un nuevo objeto de la clase TCS según los coeficientes que representan la
		/// función de Seebeck para este tipo en particular.
		/// </summary>
		/// <param name="coefficients">Es un arreglo de números reales con los coeficientes que representan la función
		/// de Seebeck de este TC en particular.</param>
		internal TCS_IPTS68(double[] coefficients)
			: base(coefficients)
		{
			// The same reference coefficient table feeds all three reference functions; the two
			// ranged ones differ only in how the argument is rescaled before evaluation.
			ReferenceFunction = new PicewisePoly(tcS_IPTS68_Reference_Coefficients);
			ReferenceFunctionForTemperaturesBetween1064to1665CelsiusDegrees = new PicewisePolyWithEspecialSearchOfRange(tcS_IPTS68_Reference_Coefficients, CalculateArgumentToReferenceFunctionForTemperaturesBetween1064To1665CelsiusDegrees);
			ReferenceFunctionForTemperaturesAbove1665CelsiusDegrees = new PicewisePolyWithEspecialSearchOfRange(tcS_IPTS68_Reference_Coefficients, CalculateArgumentToReferenceFunctionForTemperaturesAbove1665CelsiusDegrees);
			// The inverse (mV to temperature) uses the ITS-90 table even though this converter is
			// IPTS-68.
			InverseFunction = new PicewisePoly(tcS_ITS90_Inverse_Coefficients);
		}

		/// <summary>
		/// Convierte un valor de temperatura en la unidad correspondiente a la escala IPTS-68 a unidad de milivoltios
		/// aplicando funciones de referencia de las que provee el IPTS-68 para este tipo de TC.
		/// </summary>
		/// <param name="temperature">Es un valor real que representa una temperatura en la unidad correspondiente a la
		/// escalna IPTS-68 que se pretende convertir a milivoltios.</param>
		/// <returns>Retorna un valor real con el equivalente en milivoltios correspondiente a un valor de temperatura en la unidad
		/// correspondiente a la escala IPS-68.</returns>
		public override double ConvertFromTemperatureTomV(double temperature)
		{
			// At or below 1064.43 the base class function is used; above that, up to 1665, the
			// first ranged function applies, and past 1665 the second one. The bounds are
			// inclusive on the lower branch.
			if (temperature.IsLessOrEqualThan(1064.43)) return base.ConvertFromTemperatureTomV(temperature);
			else if (temperature.IsLessOrEqualThan(1665)) return ReferenceFunctionForTemperaturesBetween1064to1665CelsiusDegrees.Evaluate(temperature);
			else return ReferenceFunctionForTemperaturesAbove1665CelsiusDegrees.Evaluate(temperature);
		}

		/// <summary>
		/// Calcula el argumento de la función de referencia correspondiente al IPTS-68 para temperaturas en el
		/// intervalo [1064,1665] &#176;C.
		/// </summary>
		/// <param name="originalArgument">Es un valor real con el argumento original que se pretende aplicar a la
		/// función de referencia para las temperaturas según su intervalo [1064,1665] &#176;C.</param>
		/// <returns>Retorna un valor real con el argumento que se debe aplicar a la función de referencia para las
		/// temperaturas correspondientes al intervalo [1064,1665] &#176;C cuando a este se la aplica el argumento
		/// original dado.</returns>
		private double CalculateArgumentToReferenceFunctionForTemperaturesBetween1064To1665CelsiusDegrees(double originalArgument)
		{
			// Maps the range to roughly [-1, 1]; for example 1065 gives (1065-1365)/300 = -1.0 and
			// 1665 gives 1.0.
			return (originalArgument - 1365.0) / 300.0;
		}

		/// <summary>
		/// Calcula el argumento de la función de referencia correspondiente al IPTS-68 para temperaturas por encima
		/// de los 1665 &#176;C.
		/// </summary>
		/// <param name="originalArgument">Es un valor real con el argumento original que se pretende aplicar a la
		/// función de referencia para las temperaturas según su intervalo por encima de los 1665 &#176;C.</param>
		/// <returns>Retorna un valor real con el argumento que se debe aplicar a la función de referencia para las
		/// temperaturas correspondientes a valores por encima de los 1665 &#176;C cuando a este se la aplica el
		/// argumento original dado.</returns>
		private double CalculateArgumentToReferenceFunctionForTemperaturesAbove1665CelsiusDegrees(double originalArgument)
		{
			// Normalizes around 1715 with a span of 50; for example 1665 gives -1.0 and 1765 gives
			// 1.0.
			return (originalArgument - 1715.0) / 50.0;
		}

		/// <summary>
		/// Constructor con el que se puede generar un nuevo TC de clase S según el IPTS-68.
		/// </summary>
		public override string ConstructorString
		{
			// Parsing this string back through the factory gives a converter of this same kind.
			get { return "TC-S|IPTS-68"; }
		}

		/// <summary>
		/// Nombre del TC.
		/// </summary>
		public override string Name
		{
			// Scales[0] builds a new array on every read, so Name allocates each time it is used.
			get { return "TC-S / " + Scales[0]; }
		}

		/// <summary>
		/// Escala a las que se encuentra referenciada el TC.
		/// </summary>
		public override string[] Scales
		{
			get { return new string[2] {"IPTS-68", "NIST MONOGRAPH 125"}; }
		}
	}
}
