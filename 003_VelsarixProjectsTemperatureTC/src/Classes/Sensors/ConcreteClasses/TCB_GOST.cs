/*
 * Defines the GOST-labelled type B converter. The constructor hands its coefficient array to the
 * TCB base and wraps two inherited tables as piecewise polynomials, and the overrides supply only
 * the identifying strings.
 */
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    using BaseClasses.Thermocouple_Types;

    /// <summary>
    /// Класс, описывающий термопару TC-B с функцией НСХ в соответствии с GOST-8585
    /// </summary>
    class TCB_GOST : TCB
    {

        #region Конструкторы
        /// <summary>
        /// Uses the same inherited ITS-90 tables as TCB_ITS90, so the two types differ only in the
        /// strings they report.
        /// </summary>
        internal TCB_GOST(double[] coefficients)
            : base(coefficients)
        {
            //Функция опорная
            this.ReferenceFunction = new PicewisePoly(tcB_ITS90_Reference_Coefficients);
            //Обратная функция
            this.InverseFunction = new PicewisePoly(tcB_ITS90_Inverse_Coefficients);
        }


        public override string ConstructorString
        {
            get { return "TC-B|GOST"; }
        }

        public override string Name { get { return "TC-B(ТПР) / " + this.Scales[0]; } }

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
