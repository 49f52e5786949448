/*
 * Defines the IPTS-68 type T converter by wrapping inherited coefficient tables as piecewise
 * polynomials and overriding its identity strings.
 */
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    using BaseClasses.Thermocouple_Types;

    /// <summary>
    /// Класс, описывающий термопару TC-T с функцией НСХ в соответствии с IPTS-68
    /// </summary>
    class TCT_IPTS68 : TCT
    {

        #region Конструкторы
        /// <summary>
        /// The reference function is built from the inherited IPTS-68 table, while the inverse
        /// function is built from the ITS-90 table that TCT_ITS90 also uses.
        /// </summary>
        internal TCT_IPTS68()
            : base()
        {
            //Функция опорная
            this.ReferenceFunction = new PicewisePoly(tcT_IPTS68_Reference_Coefficients);
            //Обратная функция
            this.InverseFunction = new PicewisePoly(tcT_ITS90_Inverse_Coefficients);
        }

        public override string ConstructorString
        {
            get { return "TC-T|IPTS-68"; }
        }

        /// <summary>
        /// The name takes the first Scales entry, IPTS-68.
        /// </summary>
        public override string Name { get { return "TC-T / " + this.Scales[0]; } }

        public override string[] Scales
        {
            get
            {
                return new string[] { "IPTS-68",
                    "NIST MONOGRAPH 125"  
                };
            }
        }

        #endregion
    }
}
