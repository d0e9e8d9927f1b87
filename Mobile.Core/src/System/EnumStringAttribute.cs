/*
 * Attaches a display string to an enum member, read back by GetStringValue.
 */
using System;

namespace System;

[AttributeUsage(AttributeTargets.Field)]
public class EnumStringAttribute : Attribute
{
    public string StringValue { get; set; }

    public EnumStringAttribute(string stringValue)
    {
        StringValue = stringValue;
    }
}
