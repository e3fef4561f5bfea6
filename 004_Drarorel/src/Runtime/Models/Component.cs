/*
 * The abstract contract for a locator entry: hand out instances, take them back through Release or
 * Remove, report its state, and say whether an instance exists.
 */
using System;

using Drarorel.Collections;

namespace Drarorel.Runtime.Models
{
    public abstract class Component
    {
        public abstract Object GetInstance();

        public abstract void Release(Object instance);
        public abstract void Remove(Object instance);

        public abstract CustomTable GetState();

        public abstract Boolean HasInstance();
    }
}
