/*
 * Fills the binding factory with Android target bindings. Each one is registered under a target
 * type and a property name, together with a lambda that builds a new binding object on each call.
 * MenuItemEnabledBinding.Enabled and MenuItemVisibleBinding.Visible are registered under both
 * IMenuItem and MenuItemImpl, so the target type is part of what tells entries apart.
 */
using Android.Views;
using Android.Widget;
using Mobile.Core.Mvvm.Common.Bindings.Services;
using AndroidX.AppCompat.View.Menu;
using Mobile.Core.Mvvm.Droid.Bindings.Targets;

namespace Mobile.Core.Mvvm.Droid.Bindings.Services
{
    public class AndroidTargetBindingsFactory : BaseTargetBindingsFactory
    {
        public override void RegisterDefaultImplementations()
        {
            // The base registrations run first, so the Android entries below are added after them.
            base.RegisterDefaultImplementations();

            Register<View, ViewClickBinding>(ViewClickBinding.Click, () => new ViewClickBinding());
            Register<View, ViewLongClickBinding>(ViewLongClickBinding.LongClick, () => new ViewLongClickBinding());
            Register<IMenuItem, MenuItemEnabledBinding>(MenuItemEnabledBinding.Enabled, () => new MenuItemEnabledBinding());
            Register<IMenuItem, MenuItemVisibleBinding>(MenuItemVisibleBinding.Visible, () => new MenuItemVisibleBinding());
            // The AppCompat MenuItemImpl gets its own entries with the same bindings as IMenuItem,
            // so items typed as that concrete class also have Enabled and Visible registrations.
            Register<MenuItemImpl, MenuItemEnabledBinding>(MenuItemEnabledBinding.Enabled, () => new MenuItemEnabledBinding());
            Register<MenuItemImpl, MenuItemVisibleBinding>(MenuItemVisibleBinding.Visible, () => new MenuItemVisibleBinding());
            Register<View, ViewVisibleBinding>(ViewVisibleBinding.Visible, () => new ViewVisibleBinding());
            Register<View, ViewHiddenBinding>(ViewHiddenBinding.Hidden, () => new ViewHiddenBinding());
            Register<TextView, TextViewTextColorBinding>(TextViewTextColorBinding.TextColor, () => new TextViewTextColorBinding());
            Register<ImageView, ImageViewBitmapTargetBinding>(ImageViewBitmapTargetBinding.Bitmap, () => new ImageViewBitmapTargetBinding());
            Register<ImageView, ImageViewImageDrawableTargetBinding>(ImageViewImageDrawableTargetBinding.Drawable, () => new ImageViewImageDrawableTargetBinding());
            Register<ImageView, ImageViewDrawableTargetBinding>(ImageViewDrawableTargetBinding.DrawableId, () => new ImageViewDrawableTargetBinding());
            Register<ImageView, ImageViewDrawableNameTargetBinding>(ImageViewDrawableNameTargetBinding.DrawableName, () => new ImageViewDrawableNameTargetBinding());
            Register<ImageView, ImageViewResourceNameTargetBinding>(ImageViewResourceNameTargetBinding.ResourceName, () => new ImageViewResourceNameTargetBinding());
            Register<ImageView, ImageViewImageTargetBinding>(ImageViewImageTargetBinding.AssetImagePath, () => new ImageViewImageTargetBinding());
        }
    }
}
