// Stand-in for AndroidX and Android: AndroidX.Transitions and Android.Transitions. Transitions
// are not animated; layout changes apply at once.
namespace AndroidX.Transitions
{
    using ViewGroup = global::Android.Views.ViewGroup;

    public class Transition : global::Java.Lang.Object
    {
        public virtual Transition SetDuration(long duration) => this;
    }
    public class TransitionSet : Transition { }
    public class AutoTransition : TransitionSet { }
    public class TransitionInflater : global::Java.Lang.Object
    {
        public static TransitionInflater From(global::Android.Content.Context context) => new();
        /// <summary>
        /// The resource is ignored and an AutoTransition comes back, unlike AndroidX, which
        /// inflates the transition the resource describes.
        /// </summary>
        public virtual Transition InflateTransition(int resource) => new AutoTransition();
    }
    public class TransitionManager : global::Java.Lang.Object
    {
        public static void BeginDelayedTransition(ViewGroup sceneRoot) { }
        public static void BeginDelayedTransition(ViewGroup sceneRoot, Transition transition) { }
        public static void EndTransitions(ViewGroup sceneRoot) { }
    }
}
namespace Android.Transitions
{
    public class TransitionManager : global::Java.Lang.Object
    {
        public static void BeginDelayedTransition(global::Android.Views.ViewGroup sceneRoot) { }
        public static void EndTransitions(global::Android.Views.ViewGroup sceneRoot) { }
    }
}
