namespace BelmeZa.Extension.Dotnet
{
    public static class DotnetExtensions
    {
        /// <summary>
        /// Is the object not null?
        /// </summary>
        public static bool IsNotNullExt(this object aObject)
        {
            return aObject != null;
        }
    }
}
