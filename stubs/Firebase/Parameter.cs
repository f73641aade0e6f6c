// Stand-in for Firebase.Analytics.Parameter (Firebase Unity SDK): one named event parameter, kept as
// text for the stand-in's event log.
using System.Globalization;

namespace Firebase.Analytics
{
    public sealed class Parameter
    {
        internal readonly string Name;
        internal readonly string Value;

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            Name = parameterName;
            Value = parameterValue.ToString(CultureInfo.InvariantCulture);
        }

        public Parameter(string parameterName, double parameterValue)
        {
            Name = parameterName;
            Value = parameterValue.ToString(CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return Name + "=" + Value;
        }
    }
}
