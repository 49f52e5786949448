namespace Velsarix.Projects.Temperature.TC.Utils
{
	/// <summary>
	/// Respuesta de un método de servicio que realiza una determinada operación.
	/// </summary>
	/// <typeparam name="T">
	/// Tipo de valor que retorna el método que desea conocer la respuesta.
	/// </typeparam>
	public class ServiceResult<T>
	{
		/// <summary>
		/// Inicializa una nueva instancia de la clase <see cref="ServiceResult{T}"/>.
		/// </summary>
		/// <param name="success">
		/// Valor booleano que indica si la operación que realizó el método fue exitosa.
		/// </param>
		/// <param name="message">
		/// Mensaje asociado con el resultado de la operación.
		/// </param>
		/// <param name="value">
		/// Valor que retorna el método.
		/// </param>
		public ServiceResult(bool success, string message, T value)
		{
			// The properties are set only here and are read-only from outside afterwards.
			Success = success;
			Message = message;
			// Value is set regardless of Success, so callers should check Success before trusting
			// it.
			Value = value;
		}

		/// <summary>
		/// Si la operación que realizó el métdo fue exitosa.
		/// </summary>
		public bool Success { get; private set; }

		/// <summary>
		/// Mensaje asociado con el resultado de la operación.
		/// </summary>
		public string Message { get; private set; }

		/// <summary>
		/// Valor que retorna el método.
		/// </summary>
		public T Value { get; private set; }
	}
}
