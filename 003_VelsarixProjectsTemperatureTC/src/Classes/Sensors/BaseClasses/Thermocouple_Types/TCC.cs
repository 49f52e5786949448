/*
 * Base for TCC converters. It keeps range-keyed coefficient dictionaries for the ITS-90 reference
 * polynomial (two temperature ranges), the IPTS-68 reference polynomial (one range) and the ITS-90
 * inverse polynomial (one mV range), plus accepted limits of 0 to 2320 and one decimal place.
 * Field initializers create the empty dictionaries, and the constructor fills them through
 * PicewisePoly.AddRange. A concrete subclass chooses which dictionaries back ReferenceFunction and
 * InverseFunction. C# runs this constructor before the subclass constructor body, so the
 * dictionaries are already populated when the subclass wraps them.
 */
using System;
using System.Collections.Generic;

using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Converters;
using Velsarix.Advanced.MathLibrary;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types
{
    abstract class TCC : TCConverter
    {
        private const int DECIMAL_PLACES = 1;
        protected const double LOWER_TEMPERATURE = 000;
        /// <summary>
        /// The accepted limits of 0 to 2320 lie inside the -10 to 2325 span that both the ITS-90
        /// and IPTS-68 reference ranges cover.
        /// </summary>
        protected const double UPPER_TEMPERATURE = 2320;

        //Bournadries definitions
        protected const double PRECISION = 0.1;
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = -10;
        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 630.615;
        private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = 630.515;
        private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 2325;

        private const double FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90 = -0.1;
        /// <summary>
        /// One inverse range from -0.1 to 37.1 mV serves every reading; TCC_IPTS68 also uses it for
        /// its starting guess.
        /// </summary>
        private const double FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90 = 37.1;


        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = -10;
        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 2325;

        //Tables
        private double[] tcC_ITS90_Reference_Coefficients_For_First_Range = new double[] 
        {0.000 ,0.013406032 ,1.1924992e-05 ,-7.9806354e-09 ,-5.0787515e-12 ,1.3164197e-14 ,-7.9197332e-18 };
        private double[] tcC_ITS90_Reference_Coefficients_For_Second_Range = new double[] {0.40528823, 0.011509355, 1.5696453e-05 ,-1.3704412e-08 ,5.2290873e-12 ,-9.2082758e-16, 4.5245112e-20 };

        /// <summary>
        /// Maps mV to temperature and is used only as the Newton-Raphson starting guess in
        /// TCConverter, never as the returned value.
        /// </summary>
        private double[] tcC_ITS90_Inverse_Coefficients_For_First_Range = new double[]{0.000, 74.1247326,-4.28082813, .52113892,-0.0457487201 ,0.00280578284 ,-0.000113145137 ,0.000002854896840 ,-0.0000000407643828, 0.000000000251358071};

        /// <summary>
        /// These coefficients are meant to be used with the argument mapping that TCC_IPTS68 passes
        /// with this dictionary.
        /// </summary>
        private double[] tcC_IPTS68_Reference_Coefficients_For_First_Range = new double[] 
        {-0.234471,0.007190027 ,3.956443e-06, -1.842722e-09 ,3.471851e-13 ,-2.616792e-17};

        //Reference collections
        protected Dictionary<IRange, double[]> tcC_ITS90_Reference_Coefficients = new Dictionary<IRange, double[]>();
        /// <summary>
        /// Filled in the constructor and left for a concrete subclass to wrap; this class never
        /// evaluates any of these dictionaries itself.
        /// </summary>
        protected Dictionary<IRange, double[]> tcC_IPTS68_Reference_Coefficients = new Dictionary<IRange, double[]>();
        protected Dictionary<IRange, double[]> tcC_ITS90_Inverse_Coefficients = new Dictionary<IRange, double[]>();

        /// <summary>
        /// TemperatureLimits is set here and not derived from the polynomial bounds. Each
        /// initializer fills only its own dictionary, so the order of the three calls does not
        /// matter.
        /// </summary>
        protected TCC()
        {
            TemperatureLimits = new Range(LOWER_TEMPERATURE, UPPER_TEMPERATURE);
          
            InitializeReferenceCoefficientsITS90();
            InitializeReferenceCoefficientsIPTS68();
            InitializeInverseCoefficientsITS90();
            _decimalPlaces = DECIMAL_PLACES;
        }

        // Creation of collections
        #region Creation of collections
        private void InitializeInverseCoefficientsITS90()
        {
            // Adds the single mV range [-0.1, 37.1] and its array to the inverse dictionary.
            PicewisePoly.AddRange(tcC_ITS90_Inverse_Coefficients, FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90, FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90, tcC_ITS90_Inverse_Coefficients_For_First_Range);

        }

        private void InitializeReferenceCoefficientsIPTS68()
        {
            PicewisePoly.AddRange(tcC_IPTS68_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcC_IPTS68_Reference_Coefficients_For_First_Range);
        }
        private void InitializeReferenceCoefficientsITS90()
        {
            PicewisePoly.AddRange(tcC_ITS90_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcC_ITS90_Reference_Coefficients_For_First_Range);
            // The ITS-90 reference is split into two pieces, each stored under its own range key
            // with its own coefficient array.
            PicewisePoly.AddRange(tcC_ITS90_Reference_Coefficients, SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcC_ITS90_Reference_Coefficients_For_Second_Range);
        }
        #endregion
    }
}
