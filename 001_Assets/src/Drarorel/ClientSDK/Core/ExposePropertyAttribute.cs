/*
 * Attribute that can only be placed on properties.
 */
using System;

namespace Drarorel.ClientSDK.Core
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ExposePropertyAttribute : Attribute
    {
    }
}
