using System;
using System.ComponentModel;
using System.Reflection;

namespace SafetyScan.Utilities
{
    /// <summary>
    /// Prefixes of the resource keys that translate the web service's pick-list texts; a key is
    /// the prefix followed by the text, e.g. "EqpCondition" + "Good".
    /// </summary>
    public enum MasterResourcePrefixEnum
    {
        [Description("EqpAssetType")]
        EqpAssetType,
        [Description("EqpCondition")]
        EqpCondition,
        [Description("EqpStatus")]
        EqpStatus
    }

    public static class GetEnumDescription
    {
        /// <summary>
        /// The value's Description attribute, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var attribute = value.GetType().GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }
    }
}
