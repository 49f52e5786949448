/*
 * Concrete type B converter for IPTS-68. Temperature-to-voltage uses TCB's IPTS-68 reference
 * piece, while voltage-to-temperature uses TCB's ITS-90 inverse pieces.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses {
    internal class TCB_IPTS68 : TCB {

        /// <summary>
        /// The TCB constructor runs first and fills both dictionaries read here. It also stores the
        /// coefficients that shape the IPTS-68 reference piece.
        /// </summary>
        internal TCB_IPTS68(double[] coefficients) : base(coefficients) {
            ReferenceFunction = new PicewisePoly(tcB_IPTS68_Reference_Coefficients);
            InverseFunction = new PicewisePoly(tcB_ITS90_Inverse_Coefficients);//ИСПОЛЬЗУЕТСЯ ФУНКЦИЯ ITS-90 ДЛЯ ОБРАТНОГО ВОССТАНОВЛЕНИЯ
        }


        #region  Interface ITC implementation
        public override string ConstructorString {
            get { return "TC-B|IPTS-68";}
        }

        public override string Name {
            get { return "TC-B / " + Scales[0];}
        }

        public override string[] Scales {
            get { return new string[] { "IPTS-68", "NIST MONOGRAPH 125"}; }
        }
        #endregion
    }
}
