namespace Mobile.Core.Mvvm.Droid.Views.Attributes
{
    /// <summary>
    /// Marks a fragment class as a screen; the flag is kept for whoever reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class FragmentViewAttribute : Attribute
    {
        public FragmentViewAttribute()
        {
        }

        public FragmentViewAttribute(bool value)
        {
            Value = value;
        }

        public bool Value { get; }
    }
}
