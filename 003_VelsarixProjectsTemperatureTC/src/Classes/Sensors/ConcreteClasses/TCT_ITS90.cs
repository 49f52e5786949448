/*
 * Defines the ITS-90 type T converter, whose constructor wraps the inherited ITS-90 reference and
 * inverse tables as piecewise polynomials and whose overrides report its identity strings.
 */
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    using BaseClasses.Thermocouple_Types;

    /// <summary>
    /// Класс, описывающий термопару TC-T с функцией НСХ в соответствии с ITS-90
    /// </summary>
    class TCT_ITS90 : TCT
    {

        #region Конструкторы
        /// <summary>
        /// The inverse table here is the same one TCT_IPTS68 uses; only the reference table differs
        /// between the two.
        /// </summary>
        internal TCT_ITS90()
            : base()
        {
            //Функция опорная
            this.ReferenceFunction = new PicewisePoly(tcT_ITS90_Reference_Coefficients);
            //Обратная функция
            this.InverseFunction = new PicewisePoly(tcT_ITS90_Inverse_Coefficients);
        }

        public override string ConstructorString
        {
            get { return "TC-T|ITS-90"; }
        }

        /// <summary>
        /// Name appends Scales[0], so the first array entry sets the displayed scale.
        /// </summary>
        public override string Name { get { return "TC-T / " + this.Scales[0]; } }

        public override string[] Scales
        {
            get
            {
                return new string[] { "ITS-90",
                    "IEC60584",
                    "NIST MONOGRAPH 175"  
                };
            }
        }

        #endregion
    }
}
