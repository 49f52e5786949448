/*
 * Concrete type R converter labelled GOST. It wraps the inherited ITS-90 reference and inverse
 * dictionaries and narrows the limits to -50 to 1768.
 */
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses{
    internal class TCR_GOST : TCR {


        internal TCR_GOST(double[] coefficients) : base(coefficients)
        {
            // Assigned after the TCR constructor has run, so this range is the one that remains on
            // the instance.
            TemperatureLimits = new Range(- 50, 1768);
            ReferenceFunction = new PicewisePoly(tcR_ITS90_Reference_Coefficients);
            InverseFunction = new PicewisePoly(tcR_ITS90_Inverse_Coefficients);
        }



        #region  Interface ITC implementation
        public override string ConstructorString {
            get { return "TC-R|GOST";}
        }

        public override string Name {
            get { return "TC-R(ТПП13) / " + Scales[0];}
        }

        public override string[] Scales {
            get { return new string[] { "GOST R 8.585 - 2001" }; }
        }
        #endregion
    }
}
