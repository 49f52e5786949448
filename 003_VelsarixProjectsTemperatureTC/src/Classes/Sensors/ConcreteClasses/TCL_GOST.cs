using System;
using System.Collections.Generic;
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    using BaseClasses.Thermocouple_Types;

    /// <summary>
    /// Класс, описывающий термопару TC-L с функцией НСХ в соответствии с GOST-8585
    /// Нижний предел температуры: -200 °C
    /// Верхний предел температуры: +800 °C
    /// </summary>
    class TCL_GOST : TCL
    {
        #region Описание констант
        /// <summary>
        /// Нижняя граничная точка диапазона 1 ( область температур описывается по 8 порядку полинома ) 
        /// </summary>
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_GOST = -220d;
        /// <summary>
        /// Верхняя граничная точка диапазона 1 ( область температур описывается по 8 порядку полинома ) 
        /// </summary>
        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_GOST = 0.0d;

        /// <summary>
        /// Нижняя граничная точка диапазона 2 
        /// </summary>
        private const double SECONDARY_RANGE_LOWER_TEMPERATURE_BOUNDARY_GOST = 0.0d;
        /// <summary>
        /// Верхняя граничная точка диапазона 2  
        /// </summary>
        private const double SECONDARY_RANGE_UPPER_TEMPERATURE_BOUNDARY_GOST = 820.0d;

        /// <summary>
        /// Нижняя граничная точка диапазона 1 ( область значений напряжений описывается по 9 порядку полинома ) 
        /// </summary>
        private const double FIRST_RANGE_LOWER_mV_BOUNDARY_GOST = -9.5;
        /// <summary>
        /// Верхняя граничная точка диапазона 1 ( область значений описывается по 9 порядку полинома ) 
        /// </summary>
        private const double FIRST_RANGE_UPPER_mV_BOUNDARY_GOST = 0.0d;

        /// <summary>
        /// Нижняя граничная точка диапазона 2
        /// </summary>
        private const double SECONDARY_RANGE_LOWER_mV_BOUNDARY_GOST = 0.0d;
        /// <summary>
        /// Верхняя граничная точка диапазона 2  
        /// </summary>
        private const double SECONDARY_RANGE_UPPER_mV_BOUNDARY_GOST = 67.0d;
        #endregion

        #region Описание переменных класса
        /// <summary>
        /// НОрмированные коэффициенты tcL_GOST в соответствии с GOST-8585"
        /// Диапазон -220 °C до 820 °C 
        /// </summary>
        Dictionary<IRange, double[]> tcL_GOST_Reference_Coefficients = new Dictionary<IRange, double[]>();

        /// <summary>
        /// Коэффициенты обратной функции tcL_GOST в соответствии с GOST-8585"
        /// Диапазон -9,5 мВ до 67,000 мВ
        /// </summary>
        Dictionary<IRange, double[]> tcL_GOST_Inverse_Coefficients = new Dictionary<IRange, double[]>();

        /// <summary>
        /// Коэффициенты tcL Диапазон -220 °C до 0 °C 
        /// </summary>
        double[] tcL_GOST_Reference_Coefficients_For_First_Range =
           { -5.8952244E-05,6.3391502E-02,6.7592964E-05,2.0672566E-07,5.5720884E-09,5.7133860E-11,3.2995593E-13,9.9232420E-16,1.2079584E-18 };

        /// <summary>
        /// Коэффициенты tcL Диапазон 0 °C до 820 °C 
        /// </summary>
        double[] tcL_GOST_Reference_Coefficients_For_Secondary_Range =
           { -1.8656953E-05, 6.3310975E-02, 6.0153091E-05, -8.0073134E-08, 9.6946071E-11, -3.6047289E-14, -2.4694775E-16, 4.2880341E-19, -2.0725297E-22 };

        /// <summary>
        /// Коэффициенты обратной функции tcL Диапазон -9,5 мВ до 0 мВ
        /// </summary>
        double[] tcL_GOST_Inverse_Coefficients_For_First_Range =
           { 1.1573067E-04, 1.5884573E+01, 4.0458554E-02, 3.1700640E-01, 1.6661280E-01, 5.1946958E-02, 9.5288883E-03, 1.0301283E-03, 6.0654431E-05, 1.5131878E-06 };

        /// <summary>
        /// Коэффициенты обратной функции tcL Диапазон 0 мВ до 67 мВ
        /// </summary>
        double[] tcL_GOST_Inverse_Coefficients_For_Secondary_Range =
           { 0.0072069422, 15.775525, -0.2261183, 0.0094286756, -0.00035394655, 0.0000100508860, -0.00000019323678, 0.0000000023816891, -1.7130654E-11, 5.4857331E-14 };
        #endregion

        #region Конструкторы
        /// <summary>
        /// The base constructor runs first. Its limits are then replaced by -200..800, which sit
        /// inside the polynomial span of -220..820.
        /// </summary>
        internal TCL_GOST()
            : base()
        {
            this.TemperatureLimits = new Range(-200,800);
            // Both tables have to be filled before the PicewisePoly objects are built from them.
            // Reversing the order would pass empty dictionaries to the polynomials.
            InitializeReferenceCoefficientsGOST();
            InitializeInverseCoefficientsGOST();

            //Функция опорная
            this.ReferenceFunction = new PicewisePoly(tcL_GOST_Reference_Coefficients);
            //Обратная функция
            this.InverseFunction = new PicewisePoly(tcL_GOST_Inverse_Coefficients);
        }


        #endregion

        #region Инициализация вспомогательных свойств

        /// <summary>
        /// Инициализация коэффициентов обратной функции преоразования напряжения в температуру
        /// </summary>
        private void InitializeInverseCoefficientsGOST()
        {
            // The two voltage pieces meet at 0 mV. Together they cover -9.5 to 67 mV: the 10
            // coefficients for each piece run from the constant term to the 9th power.
            PicewisePoly.AddRange(tcL_GOST_Inverse_Coefficients,
                FIRST_RANGE_LOWER_mV_BOUNDARY_GOST,
                FIRST_RANGE_UPPER_mV_BOUNDARY_GOST,
                tcL_GOST_Inverse_Coefficients_For_First_Range);
            // The lower bound of the second piece is the upper bound of the first. This keeps the
            // pieces adjacent with no gap at 0 mV.
            PicewisePoly.AddRange(tcL_GOST_Inverse_Coefficients,
                FIRST_RANGE_UPPER_mV_BOUNDARY_GOST,
                SECONDARY_RANGE_UPPER_mV_BOUNDARY_GOST,
                tcL_GOST_Inverse_Coefficients_For_Secondary_Range);

        }

        /// <summary>
        /// Инициализация normalised коэффициентов функции преоразования температуры в напржение
        /// </summary>
        private void InitializeReferenceCoefficientsGOST()
        {
            // The temperature pieces meet at 0 °C. Each uses 9 coefficients, from the constant
            // term to the 8th power, and together they span -220..820.
            PicewisePoly.AddRange(tcL_GOST_Reference_Coefficients,
               FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_GOST,
               FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_GOST,
               tcL_GOST_Reference_Coefficients_For_First_Range);
            // The second piece starts at the first piece's upper bound, so 0 °C is a boundary
            // shared by both ranges.
            PicewisePoly.AddRange(tcL_GOST_Reference_Coefficients,
               FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_GOST,
               SECONDARY_RANGE_UPPER_TEMPERATURE_BOUNDARY_GOST,
               tcL_GOST_Reference_Coefficients_For_Secondary_Range);
        }
        #endregion

        #region Реализация ITC
        /// <summary>
        /// This identifier has the form "type|scale" and must stay unique among all converters.
        /// </summary>
        public override string ConstructorString
        {
            get { return "TC-L|GOST"; }
        }

        /// <summary>
        /// The display name takes its suffix from Scales[0].
        /// </summary>
        public override string Name { get { return "TC-L(ТХК) / " + this.Scales[0]; } }

        /// <summary>
        /// With a single entry, Scales[0] is always the GOST designation.
        /// </summary>
        public override string[] Scales
        {
            get
            {
                return new string[] { "GOST R 8.585 - 2001"
                };
            }
        }

        #endregion
    }
}
