/*
 * Defines the IPTS-68 type J converter by wrapping inherited coefficient tables as piecewise
 * polynomials and overriding its identity strings.
 */
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    using BaseClasses.Thermocouple_Types;

    /// <summary>
    /// Класс, описывающий термопару TC-J с функцией НСХ в соответствии с IPTS-68
    /// </summary>
    class TCJ_IPTS68 : TCJ
    {

        #region Конструкторы
        /// <summary>
        /// The reference function is built from the inherited IPTS-68 table, while the inverse
        /// function is built from the inherited ITS-90 table.
        /// </summary>
        internal TCJ_IPTS68()
            : base()
        {
            //Функция опорная
            this.ReferenceFunction = new PicewisePoly(tcJ_IPTS68_Reference_Coefficients);
            //Обратная функция
            this.InverseFunction = new PicewisePoly(tcJ_ITS90_Inverse_Coefficients);
        }

        public override string ConstructorString
        {
            get { return "TC-J|IPTS-68"; }
        }

        /// <summary>
        /// The name takes the first Scales entry, IPTS-68.
        /// </summary>
        public override string Name { get { return "TC-J / " + this.Scales[0]; } }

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
