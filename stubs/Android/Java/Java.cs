// Stand-in for java.util.Locale, java.util.UUID and java.io.IOException as Xamarin.Android binds
// them. Locale.Default follows the process culture and prints as Java does ("en_US").
using System;
using System.Globalization;

namespace Java.Util
{
    public class Locale
    {
        private readonly CultureInfo _culture;

        private Locale(CultureInfo culture)
        {
            _culture = culture;
        }

        public static Locale Default => new Locale(CultureInfo.CurrentCulture);

        public override string ToString()
        {
            return _culture.Name.Replace("-", "_");
        }
    }

    public class UUID
    {
        private readonly Guid _guid;

        private UUID(Guid guid)
        {
            _guid = guid;
        }

        public static UUID FromString(string name)
        {
            return new UUID(Guid.Parse(name));
        }

        public override bool Equals(object obj)
        {
            return obj is UUID other && other._guid == _guid;
        }

        public override int GetHashCode()
        {
            return _guid.GetHashCode();
        }

        public override string ToString()
        {
            return _guid.ToString("D");
        }
    }
}

namespace Java.IO
{
    public class IOException : Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }
}
