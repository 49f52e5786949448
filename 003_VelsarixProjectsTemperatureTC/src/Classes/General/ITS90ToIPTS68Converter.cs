using System;
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.General
{
	/// <summary>
	/// Se encarga de realizar la conversión de temperaturas de escala ITS-90 a IPTS-68.
	/// </summary>
	internal class ITS90ToIPTS68Converter
	{
		/// <summary>
		/// Son los coeficientes con los que se calcula la función de conversión de escala ITS-90 a escala IPTS-68
		/// para temperaturas por debajo de 630 &#176;C.
		/// </summary>
		private double[] coefficients_To_Convert_Temperatures_Below_630_Celsius_Degrees = new double[9]
		{
			0.0,
			-0.148759,
			-0.267408,
			1.08076,
			1.269056,
			-4.089591,
			-1.871251,
			7.438081,
			-3.536296
		};

		/// <summary>
		/// Son los coeficientes con los que se calcula la función de conversión de escala ITS-90 a escala IPTS-68
		/// para temperaturas entre 630 &#176;C y 1064 &#176;C.
		/// </summary>
		private double[] coefficients_To_Convert_Temperatures_Between_630_To_1064_Celsius_Degrees = new double[6]
		{
			78.687209,
			-0.47135991,
			0.0010954715,
			-0.0000012357884,
			0.00000000067736583,
			-0.00000000000014458081
		};

		/// <summary>
		/// Inicializa una nueva instancia de la clase ITS90ToIPTS68Converter.
		/// </summary>
		public ITS90ToIPTS68Converter() { }

		/// <summary>
		/// Convierte un valor de temperatura en la escala ITS-90 a escala IPTS-68.
		/// </summary>
		/// <param name="temperatureAtITS90Scale">Es la temperatura en &#176;C en escala ITS-90 que se pretende convertir a escala IPTS-68.</param>
		/// <returns>Retorna un valor real con la temperatura correspondiente a la escala IPTS-68 con respecto a un valor de temperatura en la
		/// escala ITS-90.</returns>
		public double ConvertFromITS90ToIPTS68(double temperatureAtITS90Scale)
		{
			// Convert returns the difference between the ITS-90 and IPTS-68 scales at this
			// temperature, not an IPTS-68 value.
			double difference = Convert(temperatureAtITS90Scale);
			// IPTS-68 = t90 - (t90 - t68). The compound assignment only changes the local
			// parameter.
			return temperatureAtITS90Scale -= difference;
		}

		private double Convert(double temperatureAtITS90Scale)
		{
			// The breakpoints 630.615 and 1064.18 are inclusive on the lower segment.
			if (temperatureAtITS90Scale <= 630.615) return ConvertFromITS90ToIPTS68Below630CelsiusDegrees(temperatureAtITS90Scale);
			else if (temperatureAtITS90Scale <= 1064.18) return ConvertFromITS90ToIPTS68Between630To1064CelsiusDegrees(temperatureAtITS90Scale);
			else return ConvertFromITS90ToIPTS68Above1064CelsiusDegrees(temperatureAtITS90Scale);
		}

		private double ConvertFromITS90ToIPTS68Below630CelsiusDegrees(double temperatureAtITS90Scale)
		{
			// The argument is normalized by 630; for example t=315 evaluates the polynomial at
			// 0.5. Since c0 is 0, the difference at 0 °C is 0.
			return PolynomialFunctions.SolvePoly(coefficients_To_Convert_Temperatures_Below_630_Celsius_Degrees, temperatureAtITS90Scale / 630.0);
		}

		private double ConvertFromITS90ToIPTS68Between630To1064CelsiusDegrees(double temperatureAtITS90Scale)
		{
			// This segment uses the raw temperature in °C as the argument, unlike the segment
			// below it.
			return PolynomialFunctions.SolvePoly(coefficients_To_Convert_Temperatures_Between_630_To_1064_Celsius_Degrees, temperatureAtITS90Scale);
		}

		private double ConvertFromITS90ToIPTS68Above1064CelsiusDegrees(double temperatureAtITS90Scale)
		{
			// x is the absolute temperature divided by 1337.33 K; at 1064.18 °C, x ≈ 1.0, giving a
			// difference of about -0.25.
			double x = (temperatureAtITS90Scale + 273.15) / 1337.33;
			return -0.25 * x * x;
		}
	}
}
