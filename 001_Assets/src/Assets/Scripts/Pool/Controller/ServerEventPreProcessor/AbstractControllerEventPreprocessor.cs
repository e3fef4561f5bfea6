/*
 * Base for steps that take a list of controller events and return a new list derived from it.
 */
using Assets.Scripts.Common.Events;
using System.Collections.Generic;

namespace Assets.Scripts.Pool.Controller.ServerEventPreProcessor
{
    public abstract class AbstractControllerEventPreprocessor
    {
        public abstract List<AbstractControllerEvent> PreprocessEventList(List<AbstractControllerEvent> list);
    }
}
