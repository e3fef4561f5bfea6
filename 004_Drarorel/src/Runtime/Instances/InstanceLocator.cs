/*
 * A concrete Locator with no members of its own, exposed as IInstanceLocator.
 */
using System.Collections.Concurrent;
using Drarorel.Runtime.Models;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Instances
{
    public class InstanceLocator : Locator, IInstanceLocator
    {
    }
}
