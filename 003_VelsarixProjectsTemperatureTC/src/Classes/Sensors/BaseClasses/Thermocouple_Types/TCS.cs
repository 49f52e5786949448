/*
 * Defines the shared base for type S thermocouple converters. It stores the caller's coefficients,
 * sets temperature limits of -50 to 1760, and fills three piecewise dictionaries: ITS-90 reference
 * in three pieces, IPTS-68 reference in four, and ITS-90 inverse in four voltage pieces. Every
 * dictionary is complete when the constructor returns, so concrete subclasses such as TCS_GOST
 * only choose which ones to wrap in PicewisePoly for ReferenceFunction and InverseFunction. It
 * also supplies the Seebeck coefficient by numerically deriving the temperature-to-voltage
 * conversion.
 */
using System;
using System.Collections.Generic;
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Converters;

namespace Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Thermocouple_Types {

    /// <summary>
    /// Abstract, so only subclasses are built. Each subclass must assign ReferenceFunction and
    /// InverseFunction, because this class fills the dictionaries but assigns neither property.
    /// </summary>
    internal abstract class TCS : TCConverter {
        #region const

        /// <summary>
        /// Default limits, which TCS_GOST replaces with -50 to 1768 after this constructor has run.
        /// Both sets stay inside the -55 to 1770 span covered by the reference pieces.
        /// </summary>
        private const double LOWER_TEMPERATURE = -50.0 ;
        private const double UPPER_TEMPERATURE = 1760.0  ;
        /// <summary>
        /// Passed as the third argument of GenericFunctions.DeriveFunction in
        /// CalculateSeebeckCoefficient. Changing it affects only the Seebeck result.
        /// </summary>
        private const double PRECISION = 0.1  ;
        /// <summary>
        /// Copied into the inherited _decimalPlaces as the last constructor step. A subclass that
        /// wants another value must assign it after the base constructor has returned.
        /// </summary>
        private const int DECIMAL_PLACES = 1;


        // ITS-90, reference functions
        // first range
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = -55.0  ;
        /// <summary>
        /// The three ITS-90 reference pieces share their boundaries at 1064.18 and 1664.5. Together
        /// they cover -55 to 1770 without gaps.
        /// </summary>
        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 1064.18 ;

        // second range
        private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = 1064.18;
        private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 1664.5 ;

        // third range
        private const double THIRD_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90 = 1664.5    ;
        private const double THIRD_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90 = 1770.0 ;


        // ITS-90, inverse functions
        // first range
        private const double FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90 = -0.300  ;
        /// <summary>
        /// The four inverse pieces join at 1.874, 10.332 and 17.536 mV and together span -0.300 to
        /// 18.700 mV.
        /// </summary>
        private const double FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90 = 1.874  ;

        // second range
        private const double SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90 = 1.874    ;
        private const double SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90 = 10.332 ;

        // third range
        private const double THIRD_RANGE_LOWER_mV_BOUNDARY_ITS90 = 10.332    ;
        private const double THIRD_RANGE_UPPER_mV_BOUNDARY_ITS90 = 17.536 ;

        // fourth range
        private const double FOURTH_RANGE_LOWER_mV_BOUNDARY_ITS90 = 17.536    ;
        private const double FOURTH_RANGE_UPPER_mV_BOUNDARY_ITS90 = 18.700    ;




        // IPTS-68 reference functions

        // first range
        private const double FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = -55.0   ;
        /// <summary>
        /// The IPTS-68 pieces split at different points than the ITS-90 ones (630.74, 1064.43 and
        /// 1665), but they cover the same -55 to 1770 span.
        /// </summary>
        private const double FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 630.74 ;

        // second range
        private const double SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = 630.74 ;
        private const double SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 1064.43;

        // third range
        private const double THIRD_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = 1064.43;
        private const double THIRD_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 1665 ;

        // fourth range
        private const double FOURTH_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68 = 1665 ;
        private const double FOURTH_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68 = 1770 ;

      #endregion


       #region ITS-90 REFERENCE and INVERSE tables
        /// <summary>
        /// Each dictionary is keyed by range and filled once in the constructor. They are protected
        /// so subclasses can wrap them; TCS_GOST uses only the two ITS-90 dictionaries.
        /// </summary>
        protected Dictionary<IRange, double[]> tcS_ITS90_Reference_Coefficients = new Dictionary<IRange, double[]>();
        protected Dictionary<IRange, double[]> tcS_IPTS68_Reference_Coefficients = new Dictionary<IRange, double[]>();
        protected Dictionary<IRange, double[]> tcS_ITS90_Inverse_Coefficients = new Dictionary<IRange, double[]>();
       
        /// <summary>
        /// Nine entries for the ITS-90 piece below 1064.18. Before registration the array goes
        /// through Add with Coefficients, so the constructor argument shapes the registered values.
        /// </summary>
        private double[] tcS_ITS90_Reference_Coefficients_For_First_Range = new double[]          {
                                                                                                    0.000000000000E+00,
                                                                                                    5.403133086310E-03,
                                                                                                    1.259342897400E-05,
                                                                                                   -2.324779686890E-08,
                                                                                                    3.220288230360E-11,
                                                                                                   -3.314651963890E-14,
                                                                                                    2.557442517860E-17,
                                                                                                   -1.250688713930E-20,
                                                                                                    2.714431761450E-24
                                                                                                    };

        /// <summary>
        /// The second and third ITS-90 reference arrays have five entries each, fewer than the
        /// first. Code reading the pieces therefore cannot assume a common length.
        /// </summary>
        private double[]  tcS_ITS90_Reference_Coefficients_For_Second_Range = new double[]        {
                                                                                                    1.329004440850E+00,
                                                                                                    3.345093113440E-03,
                                                                                                    6.548051928180E-06,
                                                                                                   -1.648562592090E-09,
                                                                                                    1.299896051740E-14
                                                                                                     };

        private double[] tcS_ITS90_Reference_Coefficients_For_Third_Range = new double[]          {
                                                                                                   1.466282326360E+02,
                                                                                                  -2.584305167520E-01,
                                                                                                   1.636935746410E-04,
                                                                                                  -3.304390469870E-08,
                                                                                                  -9.432236906120E-15
                                                                                                    };

        /// <summary>
        /// Ten entries for the lowest inverse piece, -0.300 to 1.874 mV. Inverse arrays are
        /// registered without Add, so Coefficients never alters them.
        /// </summary>
        private double[] tcS_ITS90_Inverse_Coefficients_For_First_Range = new double[]           {
                                                                                                0,
                                                                                                184.94946,
                                                                                                -80.0504062,
                                                                                                102.23743,
                                                                                                -152.248592,
                                                                                                188.821343,
                                                                                                -159.085941,
                                                                                                82.302788,
                                                                                                -23.4181944,
                                                                                                2.7978626
                                                                                               };

        /// <summary>
        /// Ten entries for the inverse piece from 1.874 to 10.332 mV.
        /// </summary>
        private double[]  tcS_ITS90_Inverse_Coefficients_For_Second_Range = new double[]            {
                                                                                                 12.91507177,
                                                                                                 146.6298863,
                                                                                                 -15.34713402,
                                                                                                 3.145945973,
                                                                                                 -0.4163257839,
                                                                                                 0.03187963771,
                                                                                                 -0.0012916375,
                                                                                                 0.00002183475087,
                                                                                                 -0.0000001447379511,
                                                                                                 0.0000000082112721250
                                                                                                } ;

        /// <summary>
        /// Six entries for the inverse piece from 10.332 to 17.536 mV.
        /// </summary>
        private double[] tcS_ITS90_Inverse_Coefficients_For_Third_Range = new double[]            {
                                                                                                  -80.87801117,
                                                                                                   162.1573104,
                                                                                                   -8.536869453,
                                                                                                   0.4719686976,
                                                                                                   -0.01441693666,
                                                                                                   0.0002081618890
                                                                                                 };

        /// <summary>
        /// Five entries for the top inverse piece, 17.536 to 18.700 mV. Its leading values are far
        /// larger in magnitude than those of the other pieces.
        /// </summary>
        private double[] tcS_ITS90_Inverse_Coefficients_For_Fourth_Range = new double[]          {
                                                                                                     53338.75126,
                                                                                                    -12358.92298,
                                                                                                     1092.657613,
                                                                                                    -42.65693686,
                                                                                                    0.624720542
                                                                                                     };




        /// <summary>
        /// Seven entries for the IPTS-68 piece below 630.74. It is written without new double[],
        /// which C# allows in a field initializer with the same result.
        /// </summary>
        private double[] tcS_IPTS68_Reference_Coefficients_For_First_Range = {
                                                                               0.000000000,
                                                                               5.399578E-03,
                                                                               1.251977E-05,
                                                                              -2.244822E-08,
                                                                               2.845216E-11,
                                                                              -2.244058E-14,
                                                                               8.505417E-18
                                                                            };


        /// <summary>
        /// Four entries, the last of which is 0.0. It still passes through Add with Coefficients
        /// like every other reference piece.
        /// </summary>
        private double[] tcS_IPTS68_Reference_Coefficients_For_Second_Range = new double[]           {
                                                                                                     -0.2982448,
                                                                                                      0.008237553,
                                                                                                      1.645391E-06,
                                                                                                      0.0
                                                                                                      };

        /// <summary>
        /// The third and fourth IPTS-68 pieces each have four entries and are registered the same
        /// way as the first two.
        /// </summary>
        private double[] tcS_IPTS68_Reference_Coefficients_For_Third_Range = new double[]           {
                                                                                                      13.943439,
                                                                                                      3.6398687,
                                                                                                     -0.0050281206,
                                                                                                     -0.042450546
                                                                                                     };

        private double[] tcS_IPTS68_Reference_Coefficients_For_Fourth_Range = new double[]            {
                                                                                                       18.113083,
                                                                                                       0.56795375,
                                                                                                      -0.012112492,
                                                                                                      -0.0028117589
                                                                                                     };

     #endregion

       
           

        /// <summary>
        /// Coefficients must be assigned before the Initialize calls, because the reference
        /// initializers pass it to Add. The limits and _decimalPlaces do not depend on the
        /// dictionaries. Subclass constructor bodies run after this one, so they always see all
        /// three dictionaries filled.
        /// </summary>
        protected TCS(double[] coefficients) {
            Coefficients = coefficients;
            TemperatureLimits = new Range(LOWER_TEMPERATURE, UPPER_TEMPERATURE);
            InitializeReferenceCoefficientsITS90();
            InitializeReferenceCoefficientsIPTS68();
            InitializeInverseCoefficientsITS90();
            _decimalPlaces = DECIMAL_PLACES;
        }

        /// <summary>
        /// Registers the four inverse pieces in ascending voltage order, with their arrays
        /// unchanged.
        /// </summary>
        private void InitializeInverseCoefficientsITS90() {
            PicewisePoly.AddRange(tcS_ITS90_Inverse_Coefficients, FIRST_RANGE_LOWER_mV_BOUNDARY_ITS90, FIRST_RANGE_UPPER_mV_BOUNDARY_ITS90, tcS_ITS90_Inverse_Coefficients_For_First_Range);
            PicewisePoly.AddRange(tcS_ITS90_Inverse_Coefficients, SECOND_RANGE_LOWER_mV_BOUNDARY_ITS90, SECOND_RANGE_UPPER_mV_BOUNDARY_ITS90, tcS_ITS90_Inverse_Coefficients_For_Second_Range);
            PicewisePoly.AddRange(tcS_ITS90_Inverse_Coefficients, THIRD_RANGE_LOWER_mV_BOUNDARY_ITS90, THIRD_RANGE_UPPER_mV_BOUNDARY_ITS90, tcS_ITS90_Inverse_Coefficients_For_Third_Range);
            PicewisePoly.AddRange(tcS_ITS90_Inverse_Coefficients, FOURTH_RANGE_LOWER_mV_BOUNDARY_ITS90, FOURTH_RANGE_UPPER_mV_BOUNDARY_ITS90, tcS_ITS90_Inverse_Coefficients_For_Fourth_Range);
        }

        /// <summary>
        /// Registers the four IPTS-68 pieces in ascending temperature order, each passed through
        /// Add with Coefficients.
        /// </summary>
        private void InitializeReferenceCoefficientsIPTS68() {
            PicewisePoly.AddRange(tcS_IPTS68_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcS_IPTS68_Reference_Coefficients_For_First_Range.Add(Coefficients));
            PicewisePoly.AddRange(tcS_IPTS68_Reference_Coefficients, SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcS_IPTS68_Reference_Coefficients_For_Second_Range.Add(Coefficients));
            PicewisePoly.AddRange(tcS_IPTS68_Reference_Coefficients, THIRD_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, THIRD_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcS_IPTS68_Reference_Coefficients_For_Third_Range.Add(Coefficients));
            PicewisePoly.AddRange(tcS_IPTS68_Reference_Coefficients, FOURTH_RANGE_LOWER_TEMPERATURE_BOUNDARY_IPTS68, FOURTH_RANGE_UPPER_TEMPERATURE_BOUNDARY_IPTS68, tcS_IPTS68_Reference_Coefficients_For_Fourth_Range.Add(Coefficients));
        }

        /// <summary>
        /// Registers the three ITS-90 reference pieces in the same way, each combined with
        /// Coefficients through Add.
        /// </summary>
        private void InitializeReferenceCoefficientsITS90() {
            PicewisePoly.AddRange(tcS_ITS90_Reference_Coefficients, FIRST_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, FIRST_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcS_ITS90_Reference_Coefficients_For_First_Range.Add(Coefficients));
            PicewisePoly.AddRange(tcS_ITS90_Reference_Coefficients, SECOND_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, SECOND_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcS_ITS90_Reference_Coefficients_For_Second_Range.Add(Coefficients));
            PicewisePoly.AddRange(tcS_ITS90_Reference_Coefficients, THIRD_RANGE_LOWER_TEMPERATURE_BOUNDARY_ITS90, THIRD_RANGE_UPPER_TEMPERATURE_BOUNDARY_ITS90, tcS_ITS90_Reference_Coefficients_For_Third_Range.Add(Coefficients));
        }


        /// <summary>
        /// The Seebeck coefficient is the slope of the emf-against-temperature curve. This method
        /// passes ConvertFromTemperatureTomV, the temperature and PRECISION (0.1) to
        /// GenericFunctions.DeriveFunction rather than using a closed-form derivative. Its result
        /// therefore follows whichever reference function the subclass assigned, evaluated near the
        /// given temperature.
        /// </summary>
        public override double CalculateSeebeckCoefficient(double temperature) {
            return GenericFunctions.DeriveFunction(ConvertFromTemperatureTomV, temperature, PRECISION);
        }
    }

}
