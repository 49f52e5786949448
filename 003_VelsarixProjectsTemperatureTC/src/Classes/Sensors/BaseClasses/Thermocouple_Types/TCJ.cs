/*
 * Base for TCJ converters. It builds range-keyed coefficient dictionaries: the ITS-90 and IPTS-68
 * reference polynomials each have two temperature pieces meeting at 760, and the ITS-90 inverse
 * has three mV pieces meeting at 0 and 42.91864. The constructor sets accepted limits of -210 to
 * 1200 and one decimal place, then fills the dictionaries through PicewisePoly.AddRange. A
 * concrete subclass wraps the dictionaries in ReferenceFunction and InverseFunction. Because base
 * constructors run first, the dictionaries are populated before that wrapping happens.
 */
using System;
using System.Collections.Generic;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Converters;
using Velsarix.Advanced.MathLibrary;



namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types
{
    abstract class TCJ : TCConverter
    {
        private const int DECIMAL_PLACES = 1;
        private const double LOWER_TEMPERATURE = -210;
        /// <summary>
        /// The accepted limits of -210 to 1200 are narrower than the -250 to 1250 span that the
        /// reference polynomials of both scales cover.
        /// </summary>
        private const double UPPER_TEMPERATURE = 1200;


        //Boundaries Definitions
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = -250;
        /// <summary>
        /// Adjacent pieces share the boundary value 760, so the two temperature ranges leave no gap
        /// between them.
        /// </summary>
        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 760;
        private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = 760;
        private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 1250;

        private const double FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90 = -8.2;
        /// <summary>
        /// The inverse is split at 0 and 42.91864 mV. For example, a 10 mV reading lies in the
        /// second piece (0 to 42.91864) and a 50 mV reading lies in the third (42.91864 to 70), so
        /// each takes its starting guess from a different array.
        /// </summary>
        private const double FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90 = 0.000;
        private const double SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90 = 0.000;
        private const double SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90 = 42.91864;
        private const double THIRD_RANGE_LOWER_mV_BOUNDARY_ITS90 = 42.91864;
        private const double THIRD_RANGE_UPPER_mV_BOUNDARY_ITS90 = 70;

        /// <summary>
        /// The IPTS-68 boundaries equal the ITS-90 ones, so both scales cover the same pieces and
        /// only their coefficients differ.
        /// </summary>
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = -250;
        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 760;
        private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = 760;
        private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 1250;

        
        

        //Inner tables
        private double[] tcJ_ITS90_Reference_Coefficients_For_First_Range = 
            new double[] { 0.000, 0.050381187815, 3.047583693e-05, -8.568106572e-08, 1.3228195295e-10, -1.7052958337e-13, 2.0948090697e-16, -1.2538395336e-19, 1.5631725697e-23 };
        /// <summary>
        /// Unlike the first piece, this array starts with a nonzero constant term.
        /// </summary>
        private double[] tcJ_ITS90_Reference_Coefficients_For_Second_Range =
            new double[] { 296.45625681, -1.4976127786, 0.0031787103924, -3.1847686701e-06, 1.5720819004e-09, -3.0691369056e-13 };

        /// <summary>
        /// Maps mV to an approximate temperature for the Newton-Raphson starting guess. There are
        /// three arrays, one for each mV piece, paired with their ranges in
        /// InitializeInverseCoefficientsITS90.
        /// </summary>
        private double[] tcJ_ITS90_Inverse_Coefficients_For_First_Range = 
            new double [] { 0.000, 19.528268 ,-1.2286185,-1.0752178 ,-0.59086933 , -0.17256713, -0.028131513 ,-0.0023963370,-0.000083823321};
        private double[] tcJ_ITS90_Inverse_Coefficients_For_Second_Range =
            new double[] { 0.000, 19.78425, -0.2001204, 0.01036969, -0.0002549687, 3.585153e-06, -5.344285e-08, 5.09989e-10 };
        private double[] tcJ_ITS90_Inverse_Coefficients_For_Third_Range = 
            new double[] { -3113.58187, 300.543684, -9.9477323, 0.17027663, -0.00143033468, 0.00000473886084 };

        /// <summary>
        /// IPTS-68 counterparts of the ITS-90 reference arrays, stored under the same temperature
        /// boundaries.
        /// </summary>
        private double[] tcJ_IPTS68_Reference_Coefficients_For_First_Range =
            new double[] { 0.000, 0.050372753027, 3.0425491284e-05, -8.5669750464e-08, 1.3348825735e-10, -1.7022405966e-13, 1.9416091001e-16, -9.6391844859e-20 };
        private double[] tcJ_IPTS68_Reference_Coefficients_For_Second_Range =
            new double[] { 297.21751778, -1.5059632873, 0.0032051064215, -3.221017423e-06, 1.5949968788e-09, -3.1239801752e-13 };


        //Reference collections
        protected Dictionary<IRange, double[]> tcJ_ITS90_Reference_Coefficients = new Dictionary<IRange, double[]>();
        /// <summary>
        /// Each dictionary is filled once in the constructor and stays available for a subclass to
        /// wrap as a PicewisePoly.
        /// </summary>
        protected Dictionary<IRange, double[]> tcJ_IPTS68_Reference_Coefficients = new Dictionary<IRange, double[]>();
        protected Dictionary<IRange, double[]> tcJ_ITS90_Inverse_Coefficients = new Dictionary<IRange, double[]>();
       


        /// <summary>
        /// Each initializer writes only to its own dictionary, so the order of the calls does not
        /// matter. All the dictionaries are filled before any subclass constructor body runs.
        /// </summary>
        protected TCJ()
        {
            TemperatureLimits = new Range(LOWER_TEMPERATURE, UPPER_TEMPERATURE);
            InitializeReferenceCoefficientsITS90();
            InitializeReferenceCoefficientsIPTS68();
            InitializeInverseCoefficientsITS90();
            _decimalPlaces = DECIMAL_PLACES;

        }



        //Creation of collections
        private void InitializeInverseCoefficientsITS90()
        {
            // The three inverse pieces are added in ascending mV order, and each one reuses the
            // previous piece's upper bound as its lower bound.
            PicewisePoly.AddRange(tcJ_ITS90_Inverse_Coefficients, FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90, FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90, tcJ_ITS90_Inverse_Coefficients_For_First_Range);
            PicewisePoly.AddRange(tcJ_ITS90_Inverse_Coefficients, SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90, SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90, tcJ_ITS90_Inverse_Coefficients_For_Second_Range);
            PicewisePoly.AddRange(tcJ_ITS90_Inverse_Coefficients, THIRD_RANGE_LOWER_mV_BOUNDARY_ITS90, THIRD_RANGE_UPPER_mV_BOUNDARY_ITS90, tcJ_ITS90_Inverse_Coefficients_For_Third_Range);

        }
        private void InitializeReferenceCoefficientsIPTS68()
        {
            PicewisePoly.AddRange(tcJ_IPTS68_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcJ_IPTS68_Reference_Coefficients_For_First_Range);
            PicewisePoly.AddRange(tcJ_IPTS68_Reference_Coefficients, SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcJ_IPTS68_Reference_Coefficients_For_Second_Range);
        }

        /// <summary>
        /// Both reference pieces go into the ITS-90 dictionary, keyed by their temperature ranges.
        /// </summary>
        private void InitializeReferenceCoefficientsITS90()
        {
            PicewisePoly.AddRange(tcJ_ITS90_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcJ_ITS90_Reference_Coefficients_For_First_Range);
            PicewisePoly.AddRange(tcJ_ITS90_Reference_Coefficients, SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcJ_ITS90_Reference_Coefficients_For_Second_Range);
        }
    }
}
