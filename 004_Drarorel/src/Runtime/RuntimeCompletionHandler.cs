/*
 * Callback receiving a RuntimeCompletion with a value of T and an error of the enum-like
 * TErrorEnum.
 */
using Drarorel.Results;
using System;

namespace Drarorel.Runtime {

    public delegate void RuntimeCompletionHandler<T, TErrorEnum>(RuntimeCompletion<T, TErrorEnum> args) where TErrorEnum : IConvertible, IFormattable, IComparable;
}
