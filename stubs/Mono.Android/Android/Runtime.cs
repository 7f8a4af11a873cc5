// Stand-in for Mono.Android's Android.Runtime: what the generated Resource designer files call.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        /// <summary>No resource ids change off a device.</summary>
        public static void UpdateIdValues()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName) => FullName = fullName;

        public string FullName { get; }

        public bool IsApplication { get; set; }
    }
}
