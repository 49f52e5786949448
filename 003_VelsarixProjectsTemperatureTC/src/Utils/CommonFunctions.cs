using System.Globalization;

namespace Velsarix.Projects.Temperature.TC.Utils
{
    /// <summary>
    /// Статический класс для преобразования типов
    /// </summary>
    internal static class CommonFunctions
    {
        /// <summary>
        /// Попытка преобразовать значение в тип float
        /// </summary>
        /// <param name="s">
        /// Строка, описывающая преобразуемое значение    
        /// </param>
        /// <param name="result">
        /// Преобразованное значение типа float, если преобразование пройдет успешно, иначе 0
        /// </param>
        /// <returns>
        /// True: преобразование прошло успешно
        /// False: преобразование провалилось
        /// </returns>
        internal static bool TryParse(string s, out float result)
        {
            try
            {
                // The invariant culture means only "." is accepted as the decimal separator,
                // whatever the system locale. For example, "1.5" parses, but "1,5" is read with
                // "," as a group separator and does not give 1.5.
                result = float.Parse(s, CultureInfo.InvariantCulture);
                return true;
            }
            catch
            {
                // Every failure returns false with a result of 0, whether the input is null, badly
                // formatted or too large. The caller has to check the return value, because 0 is
                // also a valid parse.
                result = 0;
                return false;
            }
        }

        /// <summary>
        /// Попытка преобразовать значение в тип double
        /// </summary>
        /// <param name="s">
        /// Строка, описывающая преобразуемое значение    
        /// </param>
        /// <param name="result">
        /// Преобразованное значение типа double, если преобразование пройдет успешно, иначе 0
        /// </param>
        /// <returns>
        /// True: преобразование прошло успешно
        /// False: преобразование провалилось
        /// </returns>
        internal static bool TryParse(string s, out double result)
        {
            try
            {
                // Only "." is accepted as the decimal separator, whatever the locale. Overflow
                // behaviour depends on the framework version.
                result = double.Parse(s, CultureInfo.InvariantCulture);
                return true;
            }
            catch
            {
                // Every failure returns false with a result of 0, so 0 alone does not tell success
                // from failure.
                result =0;
                return false;
            }
        }

        /// <summary>
        /// Попытка преобразовать значение в тип int
        /// </summary>
        /// <param name="s">
        /// Строка, описывающая преобразуемое значение    
        /// </param>
        /// <param name="result">
        /// Преобразованное значение типа int, если преобразование пройдет успешно, иначе -1
        /// </param>
        /// <returns>
        /// True: преобразование прошло успешно
        /// False: преобразование провалилось
        /// </returns>
        internal static bool TryParse(string s, out int result)
        {
            try
            {
                // Out-of-range values such as "3000000000" throw OverflowException. That exception
                // is caught below and reported as a failure.
                result = int.Parse(s, CultureInfo.InvariantCulture);
                return true;
            }
            catch
            {
                // Failure gives -1. When this result feeds the decimal-places override, -1 means
                // "use the converter's default".
                result = -1;
                return false;
            }
        }
    }
}
