/*
 * Holds a navigation route and an optional parameter object, both read-only. Both constructors
 * default the route to NavigationRoutes.Empty, and the route-only constructor leaves Param null.
 */
namespace Veltenex.Mobile.Core.ViewModels.Navigation
{
    public class NavigationArgs
    {
        private readonly NavigationRoutes navigationRoute;
        private readonly object navigationParam;

        public NavigationArgs(NavigationRoutes navigationRoute = NavigationRoutes.Empty)
        {
            this.navigationRoute = navigationRoute;
        }

        public NavigationArgs(object navigationParam, NavigationRoutes navigationRoute = NavigationRoutes.Empty)
        {
            this.navigationRoute = navigationRoute;
            this.navigationParam = navigationParam;
        }

        public NavigationRoutes NavigationRoute => navigationRoute;

        public object Param => navigationParam;
    }
}
