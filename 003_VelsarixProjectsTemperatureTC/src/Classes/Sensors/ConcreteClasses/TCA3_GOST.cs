using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    using BaseClasses.Thermocouple_Types;

    /// <summary>
    /// Класс, описывающий термопару TC-A3 с функцией НСХ в соответствии с GOST-8585
    /// Верхний предел температуры: 1800 °C
    /// Нижний предел температура 0 °C
    /// </summary>
    class TCA3_GOST : TCA3
    {

        #region Конструкторы
        /// <summary>
        /// The limits 0..1800, the precision and both coefficient tables are set by the TCA3 base
        /// constructor, which runs first.
        /// </summary>
        internal TCA3_GOST()
            : base()
        {
            //Функция опорная
            this.ReferenceFunction = new PicewisePoly(tcA3_GOST_Reference_Coefficients);
            //Обратная функция
            this.InverseFunction = new PicewisePoly(tcA3_GOST_Inverse_Coefficients);
        }

        public override string ConstructorString
        {
            // This identifier has the form "type|scale" and must stay unique among all converters.
            get { return "TC-A3|GOST"; }
        }

        /// <summary>
        /// The display name is built from Scales[0].
        /// </summary>
        public override string Name { get { return "TC-A3(TВР3) / " + this.Scales[0]; } }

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
