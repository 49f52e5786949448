/*
 * Defines the ITS-90 type B converter. It passes its coefficient array to the TCB base and wraps
 * the inherited reference and inverse tables as piecewise polynomials, while the overrides report
 * its identity.
 */
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    using BaseClasses.Thermocouple_Types;

    /// <summary>
    /// Класс, описывающий термопару TC-B с функцией НСХ в соответствии с ITS-90
    /// </summary>
    class TCB_ITS90 : TCB
    {

        #region Конструкторы
        internal TCB_ITS90(double[] coefficients)
            : base(coefficients)
        {
            //Функция опорная
            this.ReferenceFunction = new PicewisePoly(tcB_ITS90_Reference_Coefficients);
            //Обратная функция
            this.InverseFunction = new PicewisePoly(tcB_ITS90_Inverse_Coefficients);
        }

        public override string ConstructorString
        {
            get { return "TC-B|ITS-90"; }
        }

        /// <summary>
        /// Name takes Scales[0], so the first array entry, here ITS-90, sets the displayed scale.
        /// </summary>
        public override string Name { get { return "TC-B / " + this.Scales[0]; } }

        /// <summary>
        /// A new array is built on each call, so a caller changing it does not affect later calls.
        /// </summary>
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
