using System;
using System.Collections.Generic;
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types
{
    using Converters;

    /// <summary>
    /// Base class for type A-3. It sets the limits and the precision, and fills the one-piece
    /// reference and inverse tables for derived classes to wrap.
    /// </summary>
    abstract class TCA3 : TCConverter
    {
        #region Описание констант
        /// <summary>
        /// This precision is written into _decimalPlaces in the constructor. TCSensor can still
        /// override it.
        /// </summary>
        private const int DECIMAL_PLACES = 1;

        /// <summary>
        /// These are the usable limits. The reference polynomial spans -10..1810, which leaves a
        /// 10-degree margin on each side.
        /// </summary>
        private const double LOWER_TEMPERATURE = 0;
        private const double UPPER_TEMPERATURE = 1800;

        /// <summary>
        /// Нижняя граничная точка диапазона 1 ( область температур описывается по 8 порядку полинома ) 
        /// GOST
        /// </summary>
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_GOST = -10d;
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
        private const double FIRST_RANGE_UPPER_mV_BOUNDARY_GOST = 28;

        #endregion

        #region Описание переменных класса
        /// <summary>
        /// Нормализованные коэффициенты TCA3 для GOST"
        /// Диапазон 0 °C до 1800 °C
        /// </summary>
        protected Dictionary<IRange, double[]> tcA3_GOST_Reference_Coefficients = new Dictionary<IRange, double[]>();

        /// <summary>
        ///  Коэффициенты обратной функции TCA3 для GOST
        /// </summary>
        protected Dictionary<IRange, double[]> tcA3_GOST_Inverse_Coefficients = new Dictionary<IRange, double[]>();

        /// <summary>
        /// Коэффициенты FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_GOST ≤ T ≤ FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_GOST
        /// В диапазоне -10 <Т< 1810 опорная функция аппроксимирована полиномом 8-го порядка.
        /// </summary>
        double[] tcA3_GOST_Reference_Coefficients_For_First_Range =
           { -0.00010649133, 0.011686475, 1.8022157E-05, -3.3436998E-08, 3.7081688E-11, -2.5748444E-14, 1.0301893E-17, -2.0735944E-21, 1.4678450E-25};


        /// <summary>
        /// Коэффициенты FIRST_RANGE_LOWER_mV_BOUNDARY_GOST ≤ E ≤ FIRST_RANGE_UPPER_mV_BOUNDARY_GOST
        /// В диапазоне -10 < E < 28 обратная функция аппроксимирована полиномом 8-го порядка
        /// </summary>
        double[] tcA3_GOST_Inverse_Coefficients_For_First_Range =
           { 0.87669216, 81.483231, -5.9344173, 0.869934, -0.076797687, 0.0041814387, -0.0001343967, 2.342409E-06, -1.6988727E-08};
        #endregion

        #region Конструкторы
        /// <summary>
        /// The limits are set first, and then the dictionaries are filled. Derived classes only
        /// wrap them after this constructor returns.
        /// </summary>
        protected TCA3()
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
            PicewisePoly.AddRange(tcA3_GOST_Inverse_Coefficients,
                FIRST_RANGE_LOWER_mV_BOUNDARY_GOST,
                FIRST_RANGE_UPPER_mV_BOUNDARY_GOST,
                tcA3_GOST_Inverse_Coefficients_For_First_Range);
        }

        /// <summary>
        /// Инициализация нормализованных коэффициентов функции преоразования температуры в напржение
        /// </summary>
        private void InitializeReferenceCoefficientsGOST()
        {
            // There is one piece from -10 to 1810 °C. Its 9 coefficients run from the constant
            // term to the 8th power.
            PicewisePoly.AddRange(tcA3_GOST_Reference_Coefficients,
               FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_GOST,
               FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_GOST,
               tcA3_GOST_Reference_Coefficients_For_First_Range);
        }
        #endregion
    }
}
