namespace TinyIoC
{
    /// <summary>   
    /// Defines the duplicate type registration actions.
    /// </summary>   
    /// <remarks>   
    /// Used to control what happens when RegisterDefaultType is called more than once.   
    /// </remarks>   
    public enum DuplicateImplementationActions
    {
        /// <summary>   
        /// Register a single default.   
        /// </summary>   
        RegisterSingle,

        /// <summary>   
        /// Register all defaults.   
        /// </summary>   
        RegisterMultiple,

        /// <summary>   
        /// Fail.   
        /// </summary>   
        Fail
    }

    /// <summary>
    /// Decides what happens when an unregistered type is resolved.
    /// </summary>
    public enum UnregisteredResolutionActions
    {
        AttemptResolve,
        Fail,
        GenericsOnly
    }

    /// <summary>
    /// For a failed named resolution, either falls back to the unnamed registration or fails.
    /// </summary>
    public enum NamedResolutionFailureActions
    {
        AttemptUnnamedResolution,
        Fail
    }
}
