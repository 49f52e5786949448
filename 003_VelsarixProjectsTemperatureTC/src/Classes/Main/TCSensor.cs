/*
 * Wraps a thermocouple converter as a sensor that holds a measured voltage and a cold-junction
 * temperature, and converts between voltage and temperature. Setting CJC caches the matching
 * voltage. The Temperature getter adds that voltage to the stored one, checks the sum against
 * voltage bounds worked out once from the converter's temperature limits, and then converts. Name,
 * scales, limits and constructor string are passed straight through from the converter.
 */
using Velsarix.Projects.Temperature.TC.Interfaces;
using Velsarix.Advanced.MathLibrary;
using Velsarix.Projects.Temperature.TC.Classes.Sensors.BaseClasses.Converters;

namespace Velsarix.Projects.Temperature.TC.Classes.Main
{
    class TCSensor : ITC
    {
        private ITCConverter converter;

        private double _mV;
        private double temperature;
        private double cjcTemperature;
        private double cjcmV;

        private double _mVLower;
        private double _mVUpper;

        /// <summary>
        /// ctor
        /// </summary>
        internal TCSensor(ITCConverter converter) : this(converter, -1) { }
        private int _customDecimalPlaces=-1;
        internal TCSensor(ITCConverter converter, int decimalPlaces)
        {
            this.converter = converter;
            // The voltage bounds are computed once here, so the Temperature getter can range-check
            // in voltage before calling the inverse conversion.
            _mVLower = this.converter.ConvertFromTemperatureTomV(this.TemperatureLimits.LowerValue);
            _mVUpper = this.converter.ConvertFromTemperatureTomV(this.TemperatureLimits.UpperValue);
            // A negative count leaves -1, which makes DecimalPlaces fall back to the converter's
            // value. For example, passing 3 gives 3, while the one-argument constructor passes -1.
            if (decimalPlaces >= 0) _customDecimalPlaces = decimalPlaces;
        }
        public string ConstructorString
        {
            get { return converter.ConstructorString; }
        }
        public string Name
        {
            get { return converter.Name; }
        }
        public string[] Scales
        {
            get { return converter.Scales; }
        }
        public int DecimalPlaces
        {
            get { if (this._customDecimalPlaces < 0) return converter.DecimalPlaces; return this._customDecimalPlaces; }
        }
        public double mV
        {
            // The stored voltage is the measured one, against the cold junction.
            get { return _mV; }
            set { _mV = value; }
        }

        public double Temperature
        {
            get
            {
                double mV = this._mV + cjcmV;
                // An out-of-range voltage returns a value one degree past the limit instead of a
                // conversion, for example -201 for a lower limit of -200, and the temperature
                // field is left unchanged.
                if (mV < this._mVLower) return converter.TemperatureLimits.LowerValue -1.0;
                if (mV > this._mVUpper) return converter.TemperatureLimits.UpperValue + 1.0;
                this.temperature = converter.ConvertFrommVToTemperature(mV);
                return this.temperature;
            }
            // The cold-junction voltage is taken off, so the voltage stored is the measured one.
            set { this.temperature = value; this._mV = converter.ConvertFromTemperatureTomV(this.temperature) - cjcmV; }
        }

        public double CJC
        {
            get { return this.cjcTemperature; }
            // The voltage for the cold junction is cached, so Temperature only has to add or
            // subtract it.
            set { this.cjcTemperature = value; this.cjcmV = converter.ConvertFromTemperatureTomV(this.cjcTemperature); }
        }
        /// <summary>
        /// Uses the temperature last stored by the Temperature getter or setter rather than a fresh
        /// conversion, and scales the converter's coefficient by 1000.
        /// </summary>
        public double duVdT { get { return 1000.0 * this.converter.CalculateSeebeckCoefficient(this.temperature); } }

        public Advanced.MathLibrary.IRange TemperatureLimits { get { return this.converter.TemperatureLimits; } }

    }
}
