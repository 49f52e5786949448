// Stands in for Java.Lang (Mono.Android): the base Object of every Java-bound type, and Thread.Sleep.
using System;
using System.Globalization;

namespace Java.Lang
{
    /// <summary>
    /// Base of the Java-bound types. A value converted from int or string (as View.Tag takes it) keeps
    /// that value: ToString gives it back and Convert.ToInt32 and the like read it.
    /// </summary>
    public class Object : IDisposable, IConvertible
    {
        private readonly object value;

        public Object()
        {
        }

        private Object(object value)
        {
            this.value = value;
        }

        public static implicit operator Object(int value)
        {
            return new Object(value);
        }

        public static implicit operator Object(string value)
        {
            return value == null ? null : new Object(value);
        }

        public virtual void Dispose()
        {
            // Only finalization is suppressed; there is no Java peer to release, unlike
            // Mono.Android, whose Dispose frees the object's Java handle.
            GC.SuppressFinalize(this);
        }

        public override string ToString()
        {
            return value == null ? base.ToString() : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private IConvertible Value
        {
            get
            {
                if (value == null)
                {
                    throw new InvalidCastException(GetType().FullName + " holds no value to convert.");
                }
                return (IConvertible)value;
            }
        }

        TypeCode IConvertible.GetTypeCode() => value == null ? TypeCode.Object : Value.GetTypeCode();
        bool IConvertible.ToBoolean(IFormatProvider provider) => Value.ToBoolean(provider);
        byte IConvertible.ToByte(IFormatProvider provider) => Value.ToByte(provider);
        char IConvertible.ToChar(IFormatProvider provider) => Value.ToChar(provider);
        DateTime IConvertible.ToDateTime(IFormatProvider provider) => Value.ToDateTime(provider);
        decimal IConvertible.ToDecimal(IFormatProvider provider) => Value.ToDecimal(provider);
        double IConvertible.ToDouble(IFormatProvider provider) => Value.ToDouble(provider);
        short IConvertible.ToInt16(IFormatProvider provider) => Value.ToInt16(provider);
        int IConvertible.ToInt32(IFormatProvider provider) => Value.ToInt32(provider);
        long IConvertible.ToInt64(IFormatProvider provider) => Value.ToInt64(provider);
        sbyte IConvertible.ToSByte(IFormatProvider provider) => Value.ToSByte(provider);
        float IConvertible.ToSingle(IFormatProvider provider) => Value.ToSingle(provider);
        string IConvertible.ToString(IFormatProvider provider) => Value.ToString(provider);
        object IConvertible.ToType(Type conversionType, IFormatProvider provider) => Value.ToType(conversionType, provider);
        ushort IConvertible.ToUInt16(IFormatProvider provider) => Value.ToUInt16(provider);
        uint IConvertible.ToUInt32(IFormatProvider provider) => Value.ToUInt32(provider);
        ulong IConvertible.ToUInt64(IFormatProvider provider) => Value.ToUInt64(provider);
    }

    /// <summary>java.lang.Thread: only the static sleep the app calls.</summary>
    public class Thread : Object
    {
        public static void Sleep(long millis)
        {
            System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis));
        }
    }
}
