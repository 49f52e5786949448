/*
 * Concrete type S converter labelled GOST. It wraps TCS's ITS-90 reference and inverse
 * dictionaries and uses limits of -50 to 1768.
 */
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses{
    internal class TCS_GOST : TCS {

        internal TCS_GOST(double[] coefficients) : base(coefficients) {
            // Replaces TCS's -50 to 1760 limits. This runs after the TCS constructor, so these
            // limits are the ones kept, and 1768 is still inside the 1770 top of the reference
            // pieces.
            TemperatureLimits = new Range(-50, 1768);
            ReferenceFunction = new PicewisePoly(tcS_ITS90_Reference_Coefficients);
            InverseFunction = new PicewisePoly(tcS_ITS90_Inverse_Coefficients);
        }

        #region  Interface ITC implementation
        public override string ConstructorString {
            get { return "TC-S|GOST";}
        }

        public override string Name {
            get { return "TC-S(ТПП10) / " + Scales[0];}
        }

        public override string[] Scales {
            get { return new string[] { "GOST R 8.585 - 2001" }; }
        }
        #endregion
    }
}
