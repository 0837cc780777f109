/*
 * Follows an exception's InnerException chain to its last link, either throwing or returning null
 * when given null. GetInnerMostExceptionMessage uses the null-returning form and turns a null
 * result into an empty string.
 */
using System;

namespace FenraVel.Common.PCL.Common.Helpers
{
    public static class ExceptionExtensions
    {
        public static Exception GetInnermostException(this Exception exception, bool returnNullIfNull)
        {
            if (exception == null)
            {
                if (returnNullIfNull)
                {
                    return null;
                }

                throw new ArgumentNullException(nameof(exception));
            }

            // Only InnerException is followed, one link at a time.
            while (exception.InnerException != null)
            {
                exception = exception.InnerException;
            }

            return exception;
        }

        public static string GetInnerMostExceptionMessage(this Exception exception)
        {
            var innerMostException = GetInnermostException(exception, true);
            return innerMostException == null ? string.Empty : innerMostException.Message;
        }
    }
}
