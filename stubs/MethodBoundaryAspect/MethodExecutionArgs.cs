// Stands in for MethodBoundaryAspect.Fody.Attributes.MethodExecutionArgs: what an aspect is told about the call.
using System;
using System.Reflection;

namespace MethodBoundaryAspect.Fody.Attributes
{
    public class MethodExecutionArgs
    {
        /// <summary>The object the method runs on; null for a static method.</summary>
        public object Instance { get; set; }

        public MethodBase Method { get; set; }

        public object[] Arguments { get; set; }

        /// <summary>Set before OnExit: the value returned (an async method's Task); null for void.</summary>
        public object ReturnValue { get; set; }

        /// <summary>Set before OnException.</summary>
        public Exception Exception { get; set; }
    }
}
