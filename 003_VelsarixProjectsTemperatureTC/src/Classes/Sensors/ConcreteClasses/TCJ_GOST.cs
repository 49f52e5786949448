/*
 * Wraps TCJ's ITS-90 reference and inverse coefficient dictionaries into PicewisePoly functions in
 * a constructor that runs after TCJ's. Name joins "TC-J(ТЖК) / " with the first Scales entry,
 * giving "TC-J(ТЖК) / GOST R 8.585 - 2001".
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    internal class TCJ_GOST : TCJ
    {
        internal TCJ_GOST()
        {
            ReferenceFunction = new PicewisePoly(tcJ_ITS90_Reference_Coefficients);
            InverseFunction = new PicewisePoly(tcJ_ITS90_Inverse_Coefficients);
        }

        public override string ConstructorString { get { return "TC-J|GOST"; } }

        public override string Name { get { return "TC-J(ТЖК) / " + Scales[0]; } }

        public override string[] Scales { get { return new string[] { "GOST R 8.585 - 2001" }; } }
    }
}
