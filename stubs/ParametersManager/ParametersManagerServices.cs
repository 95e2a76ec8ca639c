// Stand-in for the maker's parameters manager framework: the internal service "ParametersManagerServices".
using ParametersManager.Valorizations.Attributes;

namespace ParametersManager.Services
{
    /// <summary>
    /// The internal service "ParametersManagerServices": arguments are the PMServicesType, the attribute and, but for
    /// GetCurrentValue, a text; the result's [0] is the answer.
    /// </summary>
    public static class ParametersManagerServices
    {
        /// <summary>
        /// Id of the service.
        /// </summary>
        public const string Id = "ParametersManagerServices";

        /// <summary>
        /// Runs the service.
        /// </summary>
        public static object[] Execute(object[] arguments)
        {
            Attribute attribute = (Attribute)arguments[1];
            string text = arguments.Length > 2 ? (string)arguments[2] : null;
            switch ((PMServicesType)arguments[0])
            {
                case PMServicesType.ConvertValue:
                    return new object[] { attribute.ToDisplayed(text) };
                case PMServicesType.ConvertValueToRaw:
                    return new object[] { attribute.ToRaw(text) };
                case PMServicesType.WriteDisplayedValue:
                    return new object[] { attribute.ChangeFromDisplayedString(null, text) };
                default:
                    return new object[] { attribute.AsDisplayedValue() };
            }
        }
    }
}
