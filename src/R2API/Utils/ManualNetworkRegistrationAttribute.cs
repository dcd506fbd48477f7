/*
 * Method-only marker attribute with no members; it holds no data.
 */
using System;

namespace R2API.Utils
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ManualNetworkRegistrationAttribute : Attribute
    {
    }
}
