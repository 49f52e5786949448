/*
 * Concrete type K converter for IPTS-68. It wraps the inherited IPTS-68 reference dictionary and
 * plugs a bell-shaped extra term into the CalculateAdditionalTermForPositiveTemperatures delegate.
 * Unlike the other IPTS-68 classes here, it assigns no InverseFunction of its own.
 */
using System;
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses{
    internal class TCK_IPTS68 : TCK {

        internal TCK_IPTS68() {
            ReferenceFunction = new PicewisePoly(tcK_IPTS68_Reference_Coefficients);
            CalculateAdditionalTermForPositiveTemperatures = CalculateAdditionalTermForPositiveTemperatures_IPTS68;
        }

        #region IPTS-68 additional coefficients for positive temperatures
        /// <summary>
        /// The term peaks at 0.125 at 127 and falls off symmetrically with width 65. Example: at
        /// 192 or at 62 the argument is ±1, so the term is 0.125·e^-0.5 ≈ 0.0758.
        /// </summary>
        private double CalculateAdditionalTermForPositiveTemperatures_IPTS68(double temperature) {
            var arg = (temperature - 127.0)/65.0;
            return 0.125*Math.Exp(-0.5*arg*arg);
        }
        #endregion

        #region Interface ITC implementation
        public override string ConstructorString {
            get { return "TC-K|IPTS-68"; }
        }

        public override string Name {
            get { return "TC-K / " + Scales[0]; }
        }

        public override string[] Scales {
            get { return new string[] {"IPTS-68", "NIST MONOGRAPH 125"}; } 
        }
         #endregion
    }
}
