// Stand-in for Java.Util.UUID: the service id an RFCOMM socket is asked for.
namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        private readonly System.Guid _value;

        private UUID(System.Guid value)
        {
            _value = value;
        }

        public static UUID FromString(string name)
        {
            return new UUID(System.Guid.Parse(name));
        }

        public override string ToString()
        {
            return _value.ToString();
        }
    }
}
