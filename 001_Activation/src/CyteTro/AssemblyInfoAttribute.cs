namespace CyteTro
{
    /// <summary>
    /// Marks an element with an assembly information string.
    /// </summary>
    internal class AssemblyInfoAttribute : System.Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AssemblyInfoAttribute"/> class.
        /// </summary>
        /// <param name="str">The information string.</param>
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
