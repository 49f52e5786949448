/*
 * Concrete type E converter for ITS-90. Both the reference and the inverse wrap inherited ITS-90
 * coefficient dictionaries.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;


namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses {
    internal class TCE_ITS90 : TCE {
        internal TCE_ITS90() {
            ReferenceFunction = new PicewisePoly(tcE_ITS90_Reference_Coefficients);
            InverseFunction = new PicewisePoly(tcE_ITS90_Inverse_Coefficients);
        }

        #region Interface ITC implementation
        public override string ConstructorString {
            get { return "TC-E|ITS-90";}
        }

        /// <summary>
        /// Reads only Scales[0], giving "TC-E / ITS-90". The other two Scales entries appear only
        /// where callers read Scales directly.
        /// </summary>
        public override string Name {
            get { return "TC-E / " + Scales[0];}
        }

        public override string[] Scales {
            get { return new string[] {"ITS-90", "IEC60584", "NIST MONOGRAPH 175"}; } 
        }
        #endregion
    }
}
