/*
 * Maps a PendingItemType to a Drawable built from its status colour resource, or to null for
 * values without a colour.
 */
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using Mobile.Core.Mvvm.Common.Bindings.Converters.Base;
using Veltenex.Mobile.Core.ViewModels.Dashboard;
using System;

namespace Veltenex.Mobile.Droid.Converters
{
    public class PendingItemTypeToDrawableConverter : BaseBindingConverter<PendingItemType, Drawable>
    {
        public override Drawable Convert(PendingItemType value, object parameter)
        {
            // -1 is the no-colour marker that is checked below.
            int selectedColor = value switch
            {
                PendingItemType.Priority => Resource.Color.pendingPriority,
                PendingItemType.Open => Resource.Color.pendingOpen,
                PendingItemType.Stale => Resource.Color.pendingStale,
                _ => -1,
            };

            if (selectedColor != -1)
            {
                // The colour resource is loaded as a Drawable through the application context, so
                // no activity or view context is needed.
                return ContextCompat.GetDrawable(Android.App.Application.Context, selectedColor);
            }
            
            return null;
        }

        public override PendingItemType ConvertBack(Drawable value, object parameter)
        {
            // Converting back throws NotImplementedException, so bind one way only.
            throw new NotImplementedException();
        }
    }
}
