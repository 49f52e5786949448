using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    using BaseClasses.Thermocouple_Types;

    /// <summary>
    /// Класс, описывающий термопару TC-M с функцией НСХ в соответствии с GOST-8585
    /// Нижний предел температуры: -200 °C
    /// Верхний предел температуры: +100 °C
    /// </summary>
    class TCM_GOST : TCM
    {

        #region Конструкторы
        
        /// <summary>
        /// The limits -200..100 and the single-range coefficient tables all come from the TCM base
        /// constructor. This class only wraps them in polynomials.
        /// </summary>
        internal TCM_GOST()
            : base()
        {
            //Функция опорная
            this.ReferenceFunction = new PicewisePoly(tcM_GOST_Reference_Coefficients);
            //Обратная функция
            this.InverseFunction = new PicewisePoly(tcM_GOST_Inverse_Coefficients);
        }

        /// <summary>
        /// Конструкторная строка
        /// </summary>
        public override string ConstructorString
        {
            // This identifier has the form "type|scale" and must stay unique among all converters.
            get { return "TC-M|GOST"; }
        }

        /// <summary>
        /// The suffix of the display name comes from Scales[0].
        /// </summary>
        public override string Name { get { return "TC-M(ТМК) / " + this.Scales[0]; } }

        /// <summary>
        /// There is only one entry, so Scales[0] is always the GOST designation.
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
