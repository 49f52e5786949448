/*
 * Wraps TCT's ITS-90 dictionaries into PicewisePoly reference and inverse functions and widens the
 * temperature limits.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    
     internal  class TCT_GOST : TCT
     {
        internal TCT_GOST()
        {
            // Replaces the -260 to 400 limits set by TCT's constructor with -270 to 400, which
            // matches the start of TCT's low-voltage table.
            TemperatureLimits = new Range(-270.0, 400.0);
            ReferenceFunction = new PicewisePoly(tcT_ITS90_Reference_Coefficients);
            InverseFunction = new PicewisePoly(tcT_ITS90_Inverse_Coefficients);
        }

        public override string ConstructorString { get { return "TC-T|GOST"; } }

        public override string Name { get { return "TC-T(ТМКн) / " + Scales[0]; } }

        public override string[] Scales { get { return new string[] { "GOST R 8.585 - 2001" }; } }
    }
}
