/*
 * Defines functions that can be evaluated, derived and inverted. LinearFunction implements them
 * for y = a*x + b, and LinearFunctionBuilder collects parameters through chained calls before
 * Build creates the function.
 */
using System;

namespace Velsarix.Advanced.MathLibrary
{
    /**
     * Type of function
     */
    public abstract class Function : IFunction
    {
        public string Type { get; protected set; }

        public abstract double Evaluate(double x);

        public abstract double Derive(double x);

        public abstract double Inverse(double y);

        protected Function()
        {
        }
    }

    public class LinearFunction : Function
    {
        private double a;
        private double b;

        /// <summary>
        /// Internal, so code outside the assembly obtains instances through LinearFunctionBuilder.
        /// </summary>
        internal LinearFunction(double a, double b)
        {
            Type = "linear";
            this.a = a;
            this.b = b;
        }

        public override double Evaluate(double value)
        {
            return ((a * value) + b);
        }

        public override double Derive(double value)
        {
            return (a);
        }

        /// <summary>
        /// With a zero slope the function is the constant b, so b is returned whatever value is
        /// passed.
        /// </summary>
        public override double Inverse(double value)
        {
            if (a == 0.0)
                return (b);
            else
                return ((value - b) / a);
        }
    }

    public abstract class FunctionBuilder
    {
        protected string functionType = String.Empty;
        protected double[] parameters;

        public abstract FunctionBuilder Function(string functionType);

        public abstract FunctionBuilder WithParameters(params double[] parameters);

        public abstract Function Build();
    }

    public class LinearFunctionBuilder : FunctionBuilder
    {
        /// <summary>
        /// Returns the builder itself so calls can be chained.
        /// </summary>
        public override FunctionBuilder Function(string functionType)
        {
            this.functionType = functionType;
            return this;
        }

        public override FunctionBuilder WithParameters(params double[] parameters)
        {
            this.parameters = parameters;
            return this;
        }

        /// <summary>
        /// Parameters are checked here, not when WithParameters stores them. If none are set, or
        /// the count is not two, this throws ArgumentException. parameters[0] becomes the slope and
        /// parameters[1] the intercept.
        /// </summary>
        public override Function Build()
        {
            try
            {
                if (parameters == null)
                    throw new ArgumentException("parameters_missing");

                if (parameters.Length != 2)
                    throw new ArgumentException("wrong_number_of_parameters");
                
                return new LinearFunction(parameters[0], parameters[1]);
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }
    }
}
