using System;

namespace SupervisorApp.Helpers
{
    public static class ConsoleHelper
    {
        public static void WriteLine(Exception exception, ConsoleColor color)
        {
            // Walks the InnerException links down to the innermost exception.
            while (exception.InnerException != null)
            {
                exception = exception.InnerException;
            }
        }

        public static void WriteLine(string message, ConsoleColor color)
        {
        }

    }
}
