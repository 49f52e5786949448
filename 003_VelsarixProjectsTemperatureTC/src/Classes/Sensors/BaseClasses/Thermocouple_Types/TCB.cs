/*
 * Defines the shared base for type B thermocouple converters. It stores the caller's coefficients,
 * sets temperature limits of 50 to 1820, and builds three piecewise coefficient dictionaries:
 * ITS-90 reference, IPTS-68 reference and ITS-90 inverse. It also prepares a table-based inverse
 * for the smallest voltages. The constructor fills every dictionary before any subclass
 * constructor body runs, so a subclass such as TCB_IPTS68 only has to wrap the ones it needs in
 * PicewisePoly objects. Converting a voltage back to temperature starts in
 * CalculateInitialApproximationOfTemperature, which chooses between the table inverse and the
 * InverseFunction the subclass assigned.
 */
using System;
using System.Collections.Generic;
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Converters;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types {
    /// <summary>
    /// Abstract, so only subclasses are built. Each subclass must assign ReferenceFunction and
    /// InverseFunction in its own constructor, because this class fills the dictionaries but
    /// assigns neither property.
    /// </summary>
    internal abstract class TCB : TCConverter {

        #region const.

        /// <summary>
        /// These limits are handed to TemperatureLimits in the constructor. They lie inside the -10
        /// to 1830 span covered by the reference pieces, so every allowed temperature falls in some
        /// registered range.
        /// </summary>
        protected const double LOWER_TEMPERATURE = 50 ;
        protected const double UPPER_TEMPERATURE = 1820 ;
        /// <summary>
        /// Voltage threshold that separates the two inverse paths in
        /// CalculateInitialApproximationOfTemperature. It equals the second-to-last entry of the
        /// low-voltage table, so readings under it lie among that table's values rather than past
        /// its end.
        /// </summary>
        private const double LOWER_mV_THAT_INVERSE_IS_VALID = 0.29128 ;
        private const double PRECISION = 0.1 ;
        /// <summary>
        /// Copied into the inherited _decimalPlaces as the last constructor step. A subclass that
        /// wants another count must assign _decimalPlaces after the base constructor has returned.
        /// </summary>
        private int DECIMAL_PLACES = 1;


        // ITS-90, reference functions
        // first range
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = -10 ;                                                                                                
        /// <summary>
        /// The first ITS-90 reference range ends exactly where the second starts. Together the two
        /// pieces cover -10 to 1830 with no gap between them.
        /// </summary>
        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 630.615;

        // second range
        private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = 630.615;
        private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 1830;


        // ITS-90, inverse function
        // first range
        private const double FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90 = -.100 ;
        /// <summary>
        /// The two inverse pieces meet at 2.431 mV and together span -0.100 to 13.900 mV. No piece
        /// is registered for readings outside that span.
        /// </summary>
        private const double FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90 = 2.431;

        // second range
        private const double SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90 = 2.431;
        private const double SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90 = 13.900 ;

        

        // IPTS-68 reference functions
        // first range
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = -10 ;
        /// <summary>
        /// IPTS-68 gets a single AddRange call that covers the whole -10 to 1830 span, rather than
        /// being split like ITS-90.
        /// </summary>
        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 1830 ;

        #endregion

        /// <summary>
        /// Table-based inverse for voltages below LOWER_mV_THAT_INVERSE_IS_VALID. It is built once
        /// in the constructor and read only by CalculateInitialApproximationOfTemperature.
        /// </summary>
        private IMathFunction InverseFunctionForTemperaturesBelow250CelsiusDegrees;

        #region ITS-90 and IPTS-68 REFERENCE and INVERSE tables
        /// <summary>
        /// Each dictionary is keyed by a temperature or voltage range and filled by the Initialize
        /// methods during construction. They are protected so that subclasses can choose which
        /// dictionary backs their ReferenceFunction and InverseFunction.
        /// </summary>
        protected Dictionary<IRange, double[]> tcB_ITS90_Reference_Coefficients = new Dictionary<IRange, double[]>();
        protected Dictionary<IRange, double[]> tcB_IPTS68_Reference_Coefficients = new Dictionary<IRange, double[]>();
        protected Dictionary<IRange, double[]> tcB_ITS90_Inverse_Coefficients = new Dictionary<IRange, double[]>();

        
        /// <summary>
        /// Seven entries for the ITS-90 piece below 630.615. Before registration the array goes
        /// through Add together with Coefficients, so the values registered depend on the
        /// coefficients passed to the constructor.
        /// </summary>
        private double[] tcB_ITS90_Reference_Coefficients_For_First_Range = new double[]         {
                                                                                                    0.000000000000E+00,
                                                                                                   -2.4650818346E-04,
                                                                                                    5.9040421171E-06,
                                                                                                   -1.3257931636E-09,
                                                                                                    1.5668291901E-12,
                                                                                                   -1.6944529240E-15,
                                                                                                    6.2990347094E-19
                                                                                                     };

        /// <summary>
        /// Nine entries for the ITS-90 piece from 630.615 to 1830. Like the first range, it is
        /// passed through Add with Coefficients before being registered.
        /// </summary>
        private double[] tcB_ITS90_Reference_Coefficients_For_Second_Range = new double[]         {
                                                                                                   -3.8938168621E+00,
                                                                                                    2.8571747470E-02,
                                                                                                   -8.4885104785E-05,
                                                                                                    1.5785280164E-07,
                                                                                                   -1.6835344864E-10,
                                                                                                    1.1109794013E-13,
                                                                                                   -4.4515431033E-17,
                                                                                                    9.8975640821E-21,
                                                                                                   -9.3791330289E-25
                                                                                                    };

        // ITS-90 Inverse functions

        private double[] tcB_ITS90_Inverse_Coefficients_For_First_Range = new double[]            {
                                                                                                  98.423321,
                                                                                                  699.715,
                                                                                                  -847.65304,
                                                                                                  1005.2644,
                                                                                                  -833.45952,
                                                                                                  455.08542,
                                                                                                  -155.23037,
                                                                                                  29.88675,
                                                                                                  -2.474286
                                                                                                 };

        /// <summary>
        /// Nine entries for the inverse piece from 2.431 to 13.900 mV. Unlike the reference arrays,
        /// the inverse arrays are registered as they are, without Add.
        /// </summary>
        private double[] tcB_ITS90_Inverse_Coefficients_For_Second_Range = new double[]         {
                                                                                                 213.15071,
                                                                                                 285.10504,
                                                                                                 -52.742887,
                                                                                                 9.9160804,
                                                                                                 -1.2965303,
                                                                                                 0.1119587,
                                                                                                 -0.0060625199,
                                                                                                 0.00018661696,
                                                                                                 -0.0000024878585
                                                                                                } ;


        /// <summary>
        /// Twenty-seven voltages handed to TableFunctionInverse, with 0.0 and 10 as its other
        /// arguments. The values first dip below zero and then rise. As a result, a voltage between
        /// -0.00258 and -0.00188 lies between two different pairs of neighbouring entries.
        /// </summary>
        private double[] tcBTableForTemperaturesBelow250CelsiusDegreesNegative_ITS90 = new double[]
                                                                                                {
                                                                                                    0000,
                                                                                                    -0.00188,
                                                                                                    -0.00258,
                                                                                                    -0.00212,
                                                                                                    -0.00049,
                                                                                                    0.00228,
                                                                                                    0.00620,
                                                                                                    0.01125,
                                                                                                    0.01745,
                                                                                                    0.02476,
                                                                                                    0.03320,
                                                                                                    0.04276,
                                                                                                    0.05343,
                                                                                                    0.06521,
                                                                                                    0.07809,
                                                                                                    0.09206,
                                                                                                    0.10713,
                                                                                                    0.12329 ,
                                                                                                    0.14053 ,
                                                                                                    0.15886 ,

                                                                                                    0.17826 ,
                                                                                                    0.19873 ,
    

                                                                                                    0.22028 ,

                                                                                                    0.24288 ,
                                                                                                    0.26655 ,

                                                                                                    0.29128 ,

                                                                                                    0.31706
                                                                                               };



        /// <summary>
        /// Nine entries for the single IPTS-68 piece, also passed through Add with Coefficients
        /// before registration.
        /// </summary>
        private double[] tcB_IPTS68_Reference_Coefficients_For_First_Range = new double[]         {
                                                                                                    0.000000000000E+00,
                                                                                                   -2.467460162E-04,
                                                                                                    5.9102111169E-06,
                                                                                                   -1.430712343E-09,
                                                                                                    2.150914975E-12,
                                                                                                   -3.175780072E-15,
                                                                                                    2.4010367459E-18,
                                                                                                   -9.0928148159E-22,
                                                                                                    1.3299505137E-25
                                                                                                    
                                                                                                  };

       

       #endregion

        /// <summary>
        /// Coefficients is set first because both reference initializers pass it to Add. The table
        /// inverse is built here, before CalculateInitialApproximationOfTemperature can be called.
        /// This class's field initializers run before this body, so every coefficient array is
        /// already filled when the Initialize methods read it.
        /// </summary>
        protected TCB(double[] coefficients) {
            Coefficients = coefficients;
            TemperatureLimits = new Range(LOWER_TEMPERATURE, UPPER_TEMPERATURE);
            InverseFunctionForTemperaturesBelow250CelsiusDegrees = new TableFunctionInverse(tcBTableForTemperaturesBelow250CelsiusDegreesNegative_ITS90, 0.0, 10);
            InitializeReferenceCoefficientsITS90();
            InitializeReferenceCoefficientsIPTS68();
            InitializeInverseCoefficientsITS90();
            _decimalPlaces = DECIMAL_PLACES;
        }


        /// <summary>
        /// Registers one IPTS-68 piece from -10 to 1830, built from the IPTS-68 array combined
        /// through Add with Coefficients.
        /// </summary>
        private void InitializeReferenceCoefficientsIPTS68() {
            PicewisePoly.AddRange(tcB_IPTS68_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcB_IPTS68_Reference_Coefficients_For_First_Range.Add(Coefficients));
            
        }

        /// <summary>
        /// Registers the two inverse pieces in ascending voltage order. The arrays go in unchanged,
        /// so Coefficients has no effect on the inverse.
        /// </summary>
        private void InitializeInverseCoefficientsITS90() {
            PicewisePoly.AddRange(tcB_ITS90_Inverse_Coefficients, FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90, FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90, tcB_ITS90_Inverse_Coefficients_For_First_Range);
            PicewisePoly.AddRange(tcB_ITS90_Inverse_Coefficients, SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90, SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90, tcB_ITS90_Inverse_Coefficients_For_Second_Range);
        }


        /// <summary>
        /// Registers the two ITS-90 reference pieces, each after passing through Add with
        /// Coefficients.
        /// </summary>
        private void InitializeReferenceCoefficientsITS90() {
            PicewisePoly.AddRange(tcB_ITS90_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcB_ITS90_Reference_Coefficients_For_First_Range.Add(Coefficients));
            PicewisePoly.AddRange(tcB_ITS90_Reference_Coefficients, SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcB_ITS90_Reference_Coefficients_For_Second_Range.Add(Coefficients));
        }



        #region Interface Implementation

        /// <summary>
        /// Readings below 0.29128 mV go to the table inverse; all others go to InverseFunction. The
        /// comparison uses IsLessThan with 0.00001 as its second argument. TCB never assigns
        /// InverseFunction, but TCB_IPTS68 does in its constructor. Example: 0.1 mV takes the table
        /// path, while 1.0 mV takes the polynomial path and falls inside the first inverse piece
        /// (-0.100 to 2.431 mV).
        /// </summary>
        protected override double CalculateInitialApproximationOfTemperature(double mV) {
            if (mV.IsLessThan(LOWER_mV_THAT_INVERSE_IS_VALID, 0.00001)) return InverseFunctionForTemperaturesBelow250CelsiusDegrees.Evaluate(mV);
            return InverseFunction.Evaluate(mV);
        }
        #endregion


    }
}
