using System;
using System.Collections.Generic;
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types
{
    using Converters;

    /// <summary>
    /// Базовый класс термопары типа M
    /// </summary>
    abstract class TCM : TCConverter
    {
        #region Описание констант
        /// <summary>
        /// This precision is written into _decimalPlaces in the constructor. TCSensor can still
        /// override it.
        /// </summary>
        private const int DECIMAL_PLACES = 1;

        /// <summary>
        /// These are the usable limits. The polynomial spans -220..120, which leaves a 20-degree
        /// margin on each side.
        /// </summary>
        private const double LOWER_TEMPERATURE = -200;
        private const double UPPER_TEMPERATURE = 100;

        /// <summary>
        /// Нижняя граничная точка диапазона 1 ( область температур описывается по 3 порядку полинома ) 
        /// GOST
        /// </summary>
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_GOST = -220d;
        /// <summary>
        /// Верхняя граничная точка 1-го диапазона ( область температур описывается по 3 порядку полинома ) 
        /// GOST
        /// </summary>
        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_GOST = 120.0d;

        /// <summary>
        /// Нижняя граничная точка 1-го диапазона ( область значений напряжений описывается по 7 порядку полинома ) 
        /// GOST
        /// </summary>
        private const double FIRST_RANGE_LOWER_mV_BOUNDARY_GOST = -7.0;
        /// <summary>
        /// Верхняя граничная точка 1-го диапазона ( область значений описывается по 7 порядку полинома ) 
        /// GOST
        /// </summary>
        private const double FIRST_RANGE_UPPER_mV_BOUNDARY_GOST = 4.8;

        #endregion

        #region Описание переменных класса
        /// <summary>
        /// Normalised коэффициенты TCM для GOST"
        /// Диапазон -220 °C до 120 °C
        /// </summary>
        protected Dictionary<IRange, double[]> tcM_GOST_Reference_Coefficients = new Dictionary<IRange, double[]>();

        /// <summary>
        /// Коэффициенты обратной функции TCM для GOST"
        /// Диапазон -7 мВ до 4,8 мВ
        /// </summary>
        protected Dictionary<IRange, double[]> tcM_GOST_Inverse_Coefficients = new Dictionary<IRange, double[]>();

        /// <summary>
        /// Коэффициенты raw для FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_GOST ≤ T ≤ FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_GOST
        /// В диапазоне -220 <=Т<= 120 опорная функция аппроксимирована полиномом 3-го порядка.
        /// </summary>
        double[] tcM_GOST_Reference_Coefficients_For_First_Range =
           { 2.445556E-06, 0.042638917, 5.0348392E-05, -4.4974485E-08};

        /// <summary>
        /// Коэффициенты FIRST_RANGE_LOWER_mV_BOUNDARY_GOST ≤ E ≤ FIRST_RANGE_UPPER_mV_BOUNDARY_GOST
        /// </summary>
        double[] tcM_GOST_Inverse_Coefficients_For_First_Range =
           { -0.00685645378421001, 23.3886039160435, -0.641838476198875, 0.0726891363841992, -0.00535469348012411, -0.00160144232466915, -3.26298676665826E-05, 5.7997518054409E-05};
        #endregion

        #region Конструкторы
        /// <summary>
        /// The limits are set first, and then the dictionaries are filled. A derived class can only
        /// build its PicewisePoly objects after this constructor has finished.
        /// </summary>
        protected TCM():base()
        {
            // These limits are narrower than the fitted span, so values just outside them can
            // still be evaluated.
            this.TemperatureLimits = new Range(LOWER_TEMPERATURE, UPPER_TEMPERATURE);
            // The dictionaries start empty. If these calls were left out, any polynomial built
            // from them would have no ranges.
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
            // There is a single voltage piece from -7 to 4.8 mV. Its 8 coefficients run from the
            // constant term to the 7th power.
            PicewisePoly.AddRange(tcM_GOST_Inverse_Coefficients,
                FIRST_RANGE_LOWER_mV_BOUNDARY_GOST,
                FIRST_RANGE_UPPER_mV_BOUNDARY_GOST,
                tcM_GOST_Inverse_Coefficients_For_First_Range);
        }

        /// <summary>
        /// Инициализация нормализованных коэффициентов функции преоразования температуры в напржение
        /// </summary>
        private void InitializeReferenceCoefficientsGOST()
        {
            // There is a single temperature piece from -220 to 120 °C. Its 4 coefficients run from
            // the constant term to the 3rd power.
            PicewisePoly.AddRange(tcM_GOST_Reference_Coefficients,
               FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_GOST,
               FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_GOST,
               tcM_GOST_Reference_Coefficients_For_First_Range);
        }

        #endregion
    }
}
