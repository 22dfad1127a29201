/*
 * Writes colored console lines; the exception overload prints only the innermost exception's type
 * name and message, passing them to the string overload.
 */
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
            WriteLine($"{exception.GetType().Name}: {exception.Message}", color);
        }

        public static void WriteLine(string message, ConsoleColor color)
        {
            Console.ForegroundColor = color;
            Console.WriteLine(message);
            // Without the reset, later console output would stay in this color.
            Console.ResetColor();
        }

    }
}
