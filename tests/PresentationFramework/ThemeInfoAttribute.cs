// Test helper standing in for WPF's PresentationFramework, which Mono does not have. Before the
// tests may use the program's internal classes, Mono reads every attribute of the program's
// assembly, ThemeInfo among them; this assembly holds just that attribute.
namespace System.Windows
{
    public enum ResourceDictionaryLocation
    {
        None,
        SourceAssembly,
        ExternalAssembly
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ThemeInfoAttribute : Attribute
    {
        public ThemeInfoAttribute(ResourceDictionaryLocation themeDictionaryLocation, ResourceDictionaryLocation genericDictionaryLocation)
        {
        }
    }
}
