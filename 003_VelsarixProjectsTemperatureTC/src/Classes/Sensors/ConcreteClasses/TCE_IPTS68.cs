/*
 * Concrete type E converter for IPTS-68. The reference function wraps the inherited IPTS-68
 * dictionary, and the inverse wraps the inherited ITS-90 one.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses {
    internal class TCE_IPTS68 : TCE {

        /// <summary>
        /// TCE's parameterless constructor runs implicitly before these assignments, so the
        /// inherited dictionaries must be ready by then.
        /// </summary>
        internal TCE_IPTS68() {
            ReferenceFunction = new PicewisePoly(tcE_IPTS68_Reference_Coefficients);
            InverseFunction = new PicewisePoly(tcE_ITS90_Inverse_Coefficients);
        }

        #region Interface ITC implementation
        public override string ConstructorString {
            get { return "TC-E|IPTS-68";}
        }

        /// <summary>
        /// Example: this returns "TC-E / IPTS-68". Scales builds a new array on every read.
        /// </summary>
        public override string Name {
            get { return "TC-E / " + Scales[0];}
        }

        public override string[] Scales {
            get { return new string[] { "IPTS-68", "NIST MONOGRAPH 125"}; }
        }
        #endregion
    }
}
