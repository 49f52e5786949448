/*
 * Converts between thermocouple temperature and millivolt output through two functions that
 * subclasses must assign: ReferenceFunction maps temperature to mV and InverseFunction maps mV to
 * a rough temperature. Temperature-to-mV is a single evaluation. mV-to-temperature takes the
 * inverse result as a starting guess and refines it by Newton-Raphson against the reference
 * function, with the Seebeck coefficient as the derivative. Subclass constructors also set
 * TemperatureLimits and _decimalPlaces.
 */
using Velsarix.Projects.Temperature.TC.Interfaces;
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Converters
{
    abstract class TCConverter : ITCConverter
    {

        private double[] tcCoefficients;
        protected int _decimalPlaces;
        /// <summary>
        /// Stays null until a concrete subclass constructor assigns it; the forward conversion and
        /// the default Seebeck coefficient both dereference it.
        /// </summary>
        protected IMathFunction ReferenceFunction;
        protected IMathFunction InverseFunction;
        private IRange TCAcceptedTemperatureLimits;
        

        public double[] Coefficients
        {
            get { return tcCoefficients; }
            set { tcCoefficients = value; }
        }
        

        public IRange TemperatureLimits
        {
            get { return TCAcceptedTemperatureLimits;  }
            protected set { TCAcceptedTemperatureLimits = value; }
        }


        public abstract string ConstructorString { get; }

    
        public abstract string Name { get; }


        public int DecimalPlaces
        {
            get
            {
                return _decimalPlaces;
            }
        }

        public abstract string[] Scales { get; }


        public virtual double ConvertFromTemperatureTomV(double temperature)
        {
            return ReferenceFunction.Evaluate(temperature);
        }
     
        
        /// <summary>
        /// Overriding CalculateInitialApproximationOfTemperature changes only the starting point,
        /// because this version always passes its result on to the refinement step.
        /// </summary>
        public virtual double ConvertFrommVToTemperature(double mV)
        {
            double initialTemperature = CalculateInitialApproximationOfTemperature(mV);
            return IncreaseAccuracyOnTheTemperatureCalculus(mV, initialTemperature);
        }

       
        public virtual double CalculateSeebeckCoefficient(double temperature)
        {
            return ReferenceFunction.Derive(temperature);
        }

        protected virtual double CalculateInitialApproximationOfTemperature(double mV)
        {
            return InverseFunction.Evaluate(mV);
        }

        private double IncreaseAccuracyOnTheTemperatureCalculus(double mV, double initialTemperature)
        {
            // Newton-Raphson gets the forward conversion as the function and
            // CalculateSeebeckCoefficient as its derivative, so an override of either virtual
            // method changes how this result is reached.
            return GenericFunctions.SolveNewtonRaphson(mV, initialTemperature, ConvertFromTemperatureTomV, CalculateSeebeckCoefficient, 6, 0.00001);
        }
    }
}
