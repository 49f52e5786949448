/*
 * Sets up the AuPt converter: limits 0 to 1000 and one decimal place. It registers one reference
 * range whose coefficients are the built-in array combined with constructor-supplied ones, and two
 * inverse ranges that meet at 1953. Its initial-temperature estimate multiplies the input by 1000
 * and sends it to InverseFunction, or from 1.953 upward to
 * InverseFunctionFormVValuesAbove1953microVolts. This class assigns neither function, so the
 * derived class must set both before any conversion.
 */
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Converters;
using System.Collections.Generic;
namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types
{
    internal abstract class TCAuPt : TCConverter
    {
        private const int DECIMAL_PLACES = 1;
        private const double LOWER_TEMPERATURE = 0.0;
        private const double UPPER_TEMPERATURE = 1000.0;
        private const double PRECISION = 0.1;
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = -10.0;


        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 1010.0;


        /// <summary>
        /// Inverse bounds are on the scaled input of CalculateInitialApproximationOfTemperature,
        /// which is 1000 times the incoming value. The first range covers -100 to 1953 and the
        /// second 1953 to 17200, sharing the boundary 1953.
        /// </summary>
        private const double FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90 = -100.0;

        private const double FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90 = 1953.0;

        private const double SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90 = 1953.0;
        private const double SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90 = 17200.0;



        private double[] tcAuPt_ITS90_Reference_Coefficients_For_First_Range = new double[]
        { 
            0.0
          ,6.03619861E-3
          ,1.93672974E-5
          ,-2.22998614E-8
          ,3.28711859E-11
          ,-4.24206193E-14
          ,4.56927038E-17
          ,-3.39430259E-20
          ,1.4298159E-23
          ,-2.51672787E-27

 
         };
        private double[] tcAuPt_ITS90_Inverse_Coefficients_For_First_Range = new double[]
        {  
            0.0
           ,0.165439030
           ,-8.4098835E-5
           ,8.4166132E-8
           ,-7.5174691E-11
           ,4.8495536E-14
           ,-2.0138760E-17
           ,4.7475626E-21
           ,-4.7973082E-25


    

        };
        private double[] tcAuPt_ITS90_Inverse_Coefficients_For_Second_Range = new double[]
        {  
            676.336
           ,373.5504
           ,-55.37363
           ,17.0190
           ,-6.098761
           ,2.457162
           ,-3.385575
           ,3.853735
           ,1.178891
           ,-2.702558
           ,-1.686158
           ,1.876968

        };

        protected Dictionary<IRange, double[]> tcAuPt_ITS90_Reference_Coefficients = new Dictionary<IRange, double[]>();
        protected Dictionary<IRange, double[]> tcAuPt_ITS90_Inverse_Coefficients = new Dictionary<IRange, double[]>();
        /// <summary>
        /// Must be assigned by the derived constructor; it serves scaled inputs from 1953 upward.
        /// </summary>
        protected IMathFunction InverseFunctionFormVValuesAbove1953microVolts;



        protected override double CalculateInitialApproximationOfTemperature(double mV)
        {
            // Multiplying by UPPER_TEMPERATURE, which is 1000, puts the value on the scale of the
            // inverse range bounds; 2.5 becomes 2500. Changing the upper temperature limit would
            // therefore also change this scale factor.
            double mkV = mV*UPPER_TEMPERATURE;
            
            // The split compares the unscaled value with 1.953, the same point as the 1953 range
            // boundary. For example, 2.5 goes to the second function as 2500, while 1.0 goes to
            // InverseFunction as 1000.
            if (mV.IsLessThan(1.953, 1e-05))
                return InverseFunction.Evaluate(mkV);
            else
                return InverseFunctionFormVValuesAbove1953microVolts.Evaluate(mkV);
        }

         /// <summary>
         /// Coefficients is assigned first because InitializeReferenceCoefficientsITS90 reads it
         /// when it registers the reference range.
         /// </summary>
         protected TCAuPt(double[] coefficients)
        {
             Coefficients = coefficients;
             TemperatureLimits = new Range(LOWER_TEMPERATURE, UPPER_TEMPERATURE);
             InitializeReferenceCoefficientsITS90();   
             InitializeInverseCoefficientsITS90();
            _decimalPlaces = DECIMAL_PLACES;
        }

        private void InitializeInverseCoefficientsITS90()
        {
            PicewisePoly.AddRange(tcAuPt_ITS90_Inverse_Coefficients, FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90, FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90, tcAuPt_ITS90_Inverse_Coefficients_For_First_Range);
            PicewisePoly.AddRange(tcAuPt_ITS90_Inverse_Coefficients, SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90, SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90, tcAuPt_ITS90_Inverse_Coefficients_For_Second_Range);
        }

        private void InitializeReferenceCoefficientsITS90()
        {
            // The fixed first-range array is combined with the constructor's coefficients through
            // ArrayFunctions.Add, so each instance can carry its own set over -10 to 1010.
            PicewisePoly.AddRange(tcAuPt_ITS90_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, ArrayFunctions.Add(tcAuPt_ITS90_Reference_Coefficients_For_First_Range, Coefficients));
        }
    }
}
