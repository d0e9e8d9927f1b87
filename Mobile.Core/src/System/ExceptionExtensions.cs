/*
 * Exception helpers for flattening a chain of messages and for rethrowing.
 */
using System;
using System.Text;

namespace System;

public static class ExceptionExtensions
{
    /// <summary>
    /// Walks the InnerException chain outermost first, one message per line with a trailing
    /// newline; a null exception yields an empty string.
    /// </summary>
    public static string FullMessage(this Exception ex)
    {
        var messages = new StringBuilder();

        while(ex != null)
        {
            if (ex.Message != null)
                messages.Append(ex.Message + Environment.NewLine);

            ex = ex.InnerException;
        }

        return messages.ToString();
    }

    /// <summary>
    /// Rethrows ex keeping its original stack trace.
    /// </summary>
    public static void CaptureAndThrow(this Exception ex)
        => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex).Throw();
}
