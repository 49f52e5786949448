/*
 * Wraps the ITS-90 dictionaries that TCE's constructor has already filled into PicewisePoly
 * reference and inverse functions. Name returns "TC-E(ТХКн) / GOST R 8.585 - 2001", taken from the
 * first Scales entry.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    internal class TCE_GOST : TCE
    {
        internal TCE_GOST()
        {
            ReferenceFunction = new PicewisePoly(tcE_ITS90_Reference_Coefficients);
            InverseFunction = new PicewisePoly(tcE_ITS90_Inverse_Coefficients);
        }

        public override string ConstructorString { get { return "TC-E|GOST"; } }

        public override string Name { get { return "TC-E(ТХКн) / " + Scales[0]; } }

        public override string[] Scales { get { return new string[] { "GOST R 8.585 - 2001" }; } }
    }
}
