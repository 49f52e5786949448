/*
 * Gives the A1 converter its fixed settings: temperature limits 0 to 2500, one decimal place, and
 * one coefficient range for each direction. The constructor fills two protected dictionaries
 * through PicewisePoly.AddRange. Derived classes read those dictionaries to build their functions
 * after this constructor has run.
 */
using System.Collections.Generic;
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Converters;
namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types
{
    internal abstract class TCA1 : TCConverter
    {
        private const int DECIMAL_PLACES = 1;
        private const double LOWER_TEMPERATURE = 0.0;
        private const double UPPER_TEMPERATURE = 2500.0;

        /// <summary>
        /// The reference range reaches 10 degrees past TemperatureLimits on each side, -10 to 2550
        /// against 0 to 2500, so values just outside the limits still fall inside a registered
        /// range.
        /// </summary>
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_GOST = -10.0;


        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_GOST = 2550.0;


        /// <summary>
        /// These are the bounds of the only inverse range, -10.00 to 33.65, given in the units of
        /// the value the inverse function is evaluated with.
        /// </summary>
        private const double FIRST_RANGE_LOWER_mV_BOUNDARY_GOST = -10.00;

        private const double FIRST_RANGE_UPPER_mV_BOUNDARY_GOST = 33.65;


        private double[] tcA1_GOST_Reference_Coefficients_For_First_Range = new double[]
        { 
            0.71564735E-3
          ,1.1951905E-2
          ,1.6672625E-5
          ,-2.8287807E-8
          ,2.8397839e-11
          ,-1.8505007E-14
          ,7.3632123E-18
          ,-1.6148878E-21
          ,1.4901679E-25
       

         };
        private double[] tcA1_GOST_Inverse_Coefficients_For_First_Range = new double[]
        { 
          0.9643027
          ,79.495086
          ,-4.999031
          ,0.6341776
          ,-0.047440967
          ,0.0021811337
          ,-0.000058324228
          ,0.00000082433725
          ,-0.000000004592848

         };

        protected Dictionary<IRange, double[]> tcA1_GOST_Reference_Coefficients = new Dictionary<IRange, double[]>();
        protected Dictionary<IRange, double[]> tcA1_GOST_Inverse_Coefficients = new Dictionary<IRange, double[]>();

        /// <summary>
        /// The coefficient arrays and dictionaries are field initializers, so they already exist
        /// when this body runs. The two Initialize calls must stay in this constructor so the
        /// dictionaries are filled before a derived constructor reads them.
        /// </summary>
        protected TCA1()
        {
            TemperatureLimits = new Range(LOWER_TEMPERATURE, UPPER_TEMPERATURE);
            InitializeReferenceCoefficientsGOST();
            InitializeInverseCoefficientsGOST();
            _decimalPlaces = DECIMAL_PLACES;
        }

        private void InitializeInverseCoefficientsGOST()
        {
            PicewisePoly.AddRange(tcA1_GOST_Inverse_Coefficients, FIRST_RANGE_LOWER_mV_BOUNDARY_GOST, FIRST_RANGE_UPPER_mV_BOUNDARY_GOST, tcA1_GOST_Inverse_Coefficients_For_First_Range);
        }

        private void InitializeReferenceCoefficientsGOST()
        {
            PicewisePoly.AddRange(tcA1_GOST_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_GOST, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_GOST, tcA1_GOST_Reference_Coefficients_For_First_Range);
        }
    }
}
