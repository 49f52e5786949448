/*
 * Defines the ITS-90 type C converter, whose constructor wraps the inherited reference and inverse
 * coefficient tables as piecewise polynomials and whose overrides report its identity strings.
 */
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    using BaseClasses.Thermocouple_Types;

    /// <summary>
    /// Класс, описывающий термопару TC-C с функцией НСХ в соответствии с ITS-90
    /// </summary>
    class TCC_ITS90 : TCC
    {

        #region Конструкторы
        /// <summary>
        /// Takes no arguments, unlike the TCB and TCS converters, which forward a coefficient array
        /// to their base.
        /// </summary>
        internal TCC_ITS90()
            : base()
        {
            //Функция опорная
            this.ReferenceFunction = new PicewisePoly(tcC_ITS90_Reference_Coefficients);
            //Обратная функция
            this.InverseFunction = new PicewisePoly(tcC_ITS90_Inverse_Coefficients);
        }

        public override string ConstructorString
        {
            get { return "TC-C|ITS-90"; }
        }

        /// <summary>
        /// Name appends Scales[0], so reordering the Scales array changes the displayed name.
        /// </summary>
        public override string Name { get { return "TC-C / " + this.Scales[0]; } }

        public override string[] Scales
        {
            get
            {
                return new string[] { "ITS-90",
                    "IEC60584",
                    "ASTM E230"  
                };
            }
        }

        #endregion
    }
}
