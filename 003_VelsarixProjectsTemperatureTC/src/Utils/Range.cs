namespace Velsarix.Projects.Temperature.TC.Utils
{
	/// <summary>
	/// Contiene los limites para un intervalo.
	/// </summary>
	public class Range
	{
		/// <summary>
		/// Inicializa una nueva instancia de la clase <see cref="Range"/>.
		/// </summary>
		public Range(Value lowerValue, Value upperValue)
		{
			// No check is made that the lower value is not above the upper one.
			LowerValue = lowerValue;
			UpperValue = upperValue;
		}

		/// <summary>
		/// Obtiene el limite inferior del intervalo.
		/// </summary>
		public Value LowerValue { get; private set; }

		/// <summary>
		/// Obtiene el limite superior del intervalo.
		/// </summary>
		public Value UpperValue { get; private set; }
	}
}
