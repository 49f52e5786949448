/*
 * Concrete type N converter for IPTS-68. The reference function uses the inherited IPTS-68
 * dictionary, and the inverse uses the inherited ITS-90 one.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses{
    internal class TCN_IPTS68 : TCN {

        internal TCN_IPTS68() {
            ReferenceFunction = new PicewisePoly(tcN_IPTS68_Reference_Coefficients);
            InverseFunction = new PicewisePoly(tcN_ITS90_Inverse_Coefficients); //ИСПОЛЬЗУЕТСЯ ФУНКЦИЯ ITS-90 ДЛЯ ОБРАТНОГО ВОССТАНОВЛЕНИЯ
        }

        #region  Interface ITC implementation
        public override string ConstructorString {
            get { return "TC-N|IPTS-68"; }
        }

        public override string Name {
            // Reads Scales[0], giving "TC-N / IPTS-68". Each read builds a fresh Scales array.
            get { return "TC-N / " + Scales[0]; }
        }

        public override string[] Scales {
            get { return new string[] { "IPTS-68", "NIST MONOGRAPH 125"}; }
        }
        #endregion
    }
}
