// Stands in for MethodBoundaryAspect.Fody.Attributes.OnMethodBoundaryAspect: the base of an aspect that the weaver (stubs/MethodBoundaryAspect.Fody) calls around a method.
using System;

namespace MethodBoundaryAspect.Fody.Attributes
{
    /// <summary>
    /// Put a subclass on a method: the woven method creates the aspect on each call and calls
    /// OnEntry first, OnExit with the returned value (an async method's Task) when it returns,
    /// and OnException when the body throws (the exception is then rethrown).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    public abstract class OnMethodBoundaryAspect : Attribute
    {
        public virtual void OnEntry(MethodExecutionArgs arg)
        {
        }

        public virtual void OnExit(MethodExecutionArgs arg)
        {
        }

        public virtual void OnException(MethodExecutionArgs arg)
        {
        }
    }
}
