using System;
using System.Collections.Generic;
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types
{
    using Converters;

    /// <summary>
    /// Base class for type A-2. It sets the limits and the precision, and fills the one-piece
    /// reference and inverse tables for derived classes to wrap.
    /// </summary>
    abstract class TCA2 : TCConverter
    {
        #region Описание констант
        /// <summary>
        /// This precision is written into _decimalPlaces in the constructor. TCSensor can still
        /// override it.
        /// </summary>
        private const int DECIMAL_PLACES = 1;

        /// <summary>
        /// These are the usable limits. The reference polynomial spans 0..1810, so there is a
        /// margin only above the upper limit.
        /// </summary>
        private const double LOWER_TEMPERATURE = 0;
        private const double UPPER_TEMPERATURE = 1800;

        /// <summary>
        /// Нижняя граничная точка диапазона 1 ( область температур описывается по 8 порядку полинома ) 
        /// GOST
        /// </summary>
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_GOST = 0d;
        /// <summary>
        /// Верхняя граничная точка 1-го диапазона ( область температур описывается по 8 порядку полинома ) 
        /// GOST
        /// </summary>
        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_GOST = 1810.0d;

        /// <summary>
        /// Нижняя граничная точка 1-го диапазона ( область значений напряжений описывается по 8 порядку полинома ) 
        /// GOST
        /// </summary>
        private const double FIRST_RANGE_LOWER_mV_BOUNDARY_GOST = -10.0;
        /// <summary>
        /// Верхняя граничная точка 1-го диапазона ( область значений описывается по 8 порядку полинома ) 
        /// GOST
        /// </summary>
        private const double FIRST_RANGE_UPPER_mV_BOUNDARY_GOST = 27.32;

        #endregion

        #region Описание переменных класса
        /// <summary>
        /// Нормализованные коэффициенты TCA2 для GOST"
        /// Диапазон 0 °C до 1800 °C
        /// </summary>
        protected Dictionary<IRange, double[]> tcA2_GOST_Reference_Coefficients = new Dictionary<IRange, double[]>();

        /// <summary>
        /// Коэффициенты обратной функции TCA2 для GOST
        /// </summary>
        protected Dictionary<IRange, double[]> tcA2_GOST_Inverse_Coefficients = new Dictionary<IRange, double[]>();

        /// <summary>
        /// Коэффициенты FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_GOST ≤ T ≤ FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_GOST
        /// В диапазоне 0 <Т< 1810 опорная функция аппроксимирована полиномом 8-го порядка.
        /// </summary>
        double[] tcA2_GOST_Reference_Coefficients_For_First_Range =
           {-0.00010850558, 0.011642292, 2.1280289E-05, -4.4258402E-08, 5.5652058E-11, -4.3801310E-14, 2.0228390E-17, -4.9354041E-21, 4.8119846E-25};


        /// <summary>
        /// Коэффициенты FIRST_RANGE_LOWER_mV_BOUNDARY_GOST ≤ E ≤ FIRST_RANGE_UPPER_mV_BOUNDARY_GOST
        /// В диапазоне -10 < E < 27,32 обратная функция аппроксимирована полиномом 8-го порядка
        /// </summary>
        double[] tcA2_GOST_Inverse_Coefficients_For_First_Range =
           {1.1196428, 80.569397, -6.2279122, 0.9337015, -0.082608051, 0.0044110979, -0.00013610551, 2.2183851E-06, -1.4527698E-08};
        #endregion

        #region Конструкторы
        /// <summary>
        /// The limits are set first, and then the dictionaries are filled. Derived classes only
        /// wrap them after this constructor returns.
        /// </summary>
        protected TCA2()
            : base()
        {
            this.TemperatureLimits = new Range(LOWER_TEMPERATURE, UPPER_TEMPERATURE);
            // Both dictionaries must be filled before a derived class builds its PicewisePoly
            // objects.
            InitializeReferenceCoefficientsGOST();
            InitializeInverseCoefficientsGOST();
            // The precision is set last, after any value the base constructor may have assigned.
            this._decimalPlaces = DECIMAL_PLACES;
        }


        #endregion

        #region Инициализация вспомогательных свойств

        /// <summary>
        /// Инициализация коэффициентов обратной функции преоразования напряжения в температуру
        /// </summary>
        private void InitializeInverseCoefficientsGOST()
        {
            // There is one voltage piece from -10 to 27.32 mV. Its 9 coefficients run from the
            // constant term to the 8th power.
            PicewisePoly.AddRange(tcA2_GOST_Inverse_Coefficients,
                FIRST_RANGE_LOWER_mV_BOUNDARY_GOST,
                FIRST_RANGE_UPPER_mV_BOUNDARY_GOST,
                tcA2_GOST_Inverse_Coefficients_For_First_Range);
        }

        /// <summary>
        /// Инициализация нормализованных коэффициентов функции преоразования температуры в напржение
        /// </summary>
        private void InitializeReferenceCoefficientsGOST()
        {
            // There is one temperature piece from 0 to 1810 °C. Its 9 coefficients run from the
            // constant term to the 8th power.
            PicewisePoly.AddRange(tcA2_GOST_Reference_Coefficients,
               FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_GOST,
               FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_GOST,
               tcA2_GOST_Reference_Coefficients_For_First_Range);
        }
        #endregion
    }
}
