namespace Mobile.Core.Mvvm.Common.Exceptions;

// Raised when a binding path names nothing that can be read or set.
public class BindingException(string message) : Exception(message)
{
}
