/*
 * Defines the ITS-90 type S converter. It forwards a coefficient array to the TCS base, wraps the
 * inherited reference and inverse tables as piecewise polynomials, and reports its identity
 * strings.
 */
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    using BaseClasses.Thermocouple_Types;

    /// <summary>
    /// Класс, описывающий термопару TC-S с функцией НСХ в соответствии с ITS-90
    /// </summary>
    class TCS_ITS90 : TCS
    {

        #region Конструкторы
        internal TCS_ITS90(double[] coefficients)
            : base(coefficients)
        {
            //Функция опорная
            this.ReferenceFunction = new PicewisePoly(tcS_ITS90_Reference_Coefficients);
            //Обратная функция
            this.InverseFunction = new PicewisePoly(tcS_ITS90_Inverse_Coefficients);
        }

        public override string ConstructorString
        {
            get { return "TC-S|ITS-90"; }
        }

        /// <summary>
        /// Name appends Scales[0], so the first entry of the array returned below sets the
        /// displayed scale.
        /// </summary>
        public override string Name { get { return "TC-S / " + this.Scales[0]; } }

        /// <summary>
        /// A new array is returned on each call, so callers may change it without affecting later
        /// calls.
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
