/*
 * Completes the AuPt converter. After the base constructor has filled the coefficient
 * dictionaries, it wraps them as the reference function, the inverse for scaled inputs below 1953,
 * and a second inverse that transforms its argument first. The label is built from the single
 * scale entry.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    internal class TCAuPt_ITS90 : TCAuPt
    {
        private double CalculateArgumentToInverseFunction(double originalArgument)
        {
            // For example, 1953 gives -7692 / 7620, about -1.009, and 17200 gives 7555 / 7620,
            // about 0.991.
            return (originalArgument - 9645) / 7620.0;
        }

        internal TCAuPt_ITS90(double[] coefficients)
            : base(coefficients)
        {
            ReferenceFunction = new PicewisePoly(tcAuPt_ITS90_Reference_Coefficients);
            InverseFunction = new PicewisePoly(tcAuPt_ITS90_Inverse_Coefficients);
            InverseFunctionFormVValuesAbove1953microVolts = new PicewisePolyWithEspecialSearchOfRange(tcAuPt_ITS90_Inverse_Coefficients, CalculateArgumentToInverseFunction);
        }

        public override string ConstructorString { get { return "TC-AuPt"; } }

        public override string Name { get { return "TC-AuPt / " + Scales[0]; } }

        public override string[] Scales { get { return new string[] { "ASTM E1751" }; } }
    }
}
