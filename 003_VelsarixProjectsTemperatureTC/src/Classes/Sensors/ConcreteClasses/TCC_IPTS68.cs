/*
 * Concrete TCC converter on the IPTS-68 scale. The reference function reads the IPTS-68
 * coefficients through a range search that receives an argument mapping. The starting guess reuses
 * the ITS-90 inverse, and Newton-Raphson then refines it against the IPTS-68 reference.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.ConcreteClasses
{
    class TCC_IPTS68 : TCC
    {

        internal TCC_IPTS68()
        {
            ReferenceFunction = new PicewisePolyWithEspecialSearchOfRange(tcC_IPTS68_Reference_Coefficients, CalculateArgumentToReferenceFunction);  
            InverseFunction = new PicewisePoly(tcC_ITS90_Inverse_Coefficients);
        }

        public override double CalculateSeebeckCoefficient(double temperature)
        {
            // The slope is computed numerically from the forward conversion with the base class's
            // PRECISION step of 0.1, instead of calling ReferenceFunction.Derive.
            return GenericFunctions.DeriveFunction(ConvertFromTemperatureTomV, temperature, PRECISION);
        }

        private double CalculateArgumentToReferenceFunction(double originalArgument)
        {
        // The standard Celsius-to-Fahrenheit map; for example, 100 becomes 1.8 × 100 + 32 = 212.
        return (1.8 * originalArgument) + 32.0;
        }


        public override string ConstructorString
        {
            get { return "TC-C|" + Scales[0]; }
        }
       

        public override string Name
        {
            get { return "TC-C / " + Scales[0]; }
        }

        public override string[] Scales
        {
            get { return new string[] { "IPTS-68" }; }
        }
    }
}
