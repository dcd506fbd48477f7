/*
 * Method-only marker attribute with no members; it carries no data.
 */
using System;

namespace EnigmaticThunder.Util
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ManualNetworkRegistrationAttribute : Attribute
    {

    }
}
