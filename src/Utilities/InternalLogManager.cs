using System.Diagnostics;
using System.Runtime.CompilerServices;
using NLog;

namespace MB.CPNT.Internal.Utilities
{
    /// <summary>
    /// Hands out NLog loggers named after the class that asks for one.
    /// </summary>
    sealed class InternalLogManager
    {
        public static InternalLogManager Instance { get; } = new InternalLogManager();

        private InternalLogManager()
        {
        }

        /// <summary>
        /// Returns the logger named after the calling class; a call from a lambda, iterator or
        /// async method is named after the class that holds it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Logger GetCurrentClassLogger()
        {
            System.Type callerType = new StackFrame(1, false).GetMethod()?.DeclaringType;

            while (callerType != null && callerType.DeclaringType != null &&
                   callerType.IsDefined(typeof(CompilerGeneratedAttribute), false))
            {
                callerType = callerType.DeclaringType;
            }

            return LogManager.GetLogger(callerType?.FullName ?? nameof(InternalLogManager));
        }
    }
}
