/*
 * Concrete TCN converter that wraps the ITS-90 reference and inverse dictionaries in plain
 * PicewisePoly functions and keeps the base Seebeck derivative. It lists three scale names, but
 * ConstructorString and Name use only the first one, "ITS-90".
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    class TCN_ITS90 : TCN
    {

        internal TCN_ITS90()
        {
            ReferenceFunction = new PicewisePoly(tcN_ITS90_Reference_Coefficients);
            InverseFunction = new PicewisePoly(tcN_ITS90_Inverse_Coefficients);
        }


        public override string ConstructorString
        {
            get { return "TC-N|" + Scales[0]; }
        }
      

        public override string Name
        {
            get { return "TC-N / " + Scales[0]; }
        }

        public override string[] Scales
        {
            // Returns a new array on each call, so a caller that changes it does not affect later
            // results.
            get { return new string[] { "ITS-90", "IEC60584", "NIST MONOGRAPH 175" }; }
        }
    }
}
