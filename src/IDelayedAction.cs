namespace BelmeZa.CommonInterface.Common
{
    /// <summary>
    /// Component whose setup may take several frames; the launcher waits on it before creating the next object.
    /// </summary>
    public interface IDelayedAction
    {
        /// <summary>
        /// Is the setup done?
        /// </summary>
        bool IsCompleted { get; }
        /// <summary>
        /// Has the setup failed? A failed action no longer blocks loading.
        /// </summary>
        bool ErrorFound { get; }
    }
}
