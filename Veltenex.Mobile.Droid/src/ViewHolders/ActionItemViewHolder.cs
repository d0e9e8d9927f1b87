/*
 * Binds one order action row: the title text, an icon picked from the action type, a selected
 * state and an optional badge. Binding pushes IsSelected and HasBadge into this holder's
 * properties. Their setters restyle the card and title, or manage a Material badge on the
 * placeholder frame. The badge drawable is created on the first HasBadge true and then reused for
 * later toggles, so the holder keeps that drawable across rebinds.
 */
using Mobile.Core.Mvvm.Droid.Bindings;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Collections;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Google.Android.Material.Badge;
using Google.Android.Material.Card;
using Veltenex.Mobile.Core.ViewModels.Order;
using Veltenex.Mobile.Droid.Converters;

namespace Veltenex.Mobile.Droid.ViewHolders
{
    public class ActionItemViewHolder : BaseItemViewHolder<ActionItemViewModel>
    {
        #region Fields

        /// <summary>
        /// Resolved once from the item view's context when the holder is built, so the property
        /// setters only assign ready colors.
        /// </summary>
        private readonly Color tidalOceanBlueColor;
        private readonly Color borderBoxBackgroundColor;
        private readonly Color onSurfaceVariantColor;
        private readonly Color seafoamTealColor;

        /// <summary>
        /// Backing values for IsSelected and HasBadge; they hold whatever the binding last pushed.
        /// </summary>
        private bool isSelected;
        private bool hasBadge;

        /// <summary>
        /// Stays null until the delayed creation in HasBadge runs; from then on the same drawable
        /// is shown, hidden, attached and detached.
        /// </summary>
        private BadgeDrawable badgeDrawable;

        private TextView titleTextView;
        private ImageView actionTypeImageView;
        private MaterialCardView actionTypeCardView;
        private FrameLayout actionBadgePlaceholder;

        #endregion

        #region Constructors

        public ActionItemViewHolder(View itemView) : base(itemView)
        {
            actionBadgePlaceholder = itemView.FindViewById<FrameLayout>(Droid.Resource.Id.actionBadgePlaceholder);
            titleTextView = itemView.FindViewById<TextView>(Droid.Resource.Id.titleTextView);
            actionTypeImageView = itemView.FindViewById<ImageView>(Droid.Resource.Id.actionTypeImageView);
            actionTypeCardView = itemView.FindViewById<MaterialCardView>(Droid.Resource.Id.actionTypeCardView);

            tidalOceanBlueColor = new Color(ContextCompat.GetColor(itemView.Context, Droid.Resource.Color.tidalOceanBlue));
            borderBoxBackgroundColor = new Color(ContextCompat.GetColor(itemView.Context, Droid.Resource.Color.borderBoxBackground));
            onSurfaceVariantColor = new Color(ContextCompat.GetColor(itemView.Context, Droid.Resource.Color.onSurfaceVariant));
            seafoamTealColor = new Color(ContextCompat.GetColor(itemView.Context, Droid.Resource.Color.seafoamTeal));
        }

        #endregion

        #region Public Properties

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;

                // Selected gives tidalOceanBlue to both the stroke and the title; unselected gives
                // borderBoxBackground to the stroke and onSurfaceVariant to the title. Colors are
                // set on every assignment, so a recycled holder never keeps the previous row's
                // look.
                actionTypeCardView.StrokeColor = isSelected
                    ? tidalOceanBlueColor
                    : borderBoxBackgroundColor;

                titleTextView.SetTextColor(isSelected
                                               ? tidalOceanBlueColor
                                               : onSurfaceVariantColor);
            }
        }

        public bool HasBadge
        {
            get => hasBadge;
            set
            {
                hasBadge = value;

                // With an existing drawable, visibility and attachment follow the new value
                // directly and no new badge is made.
                if (badgeDrawable != null)
                {
                    badgeDrawable.SetVisible(hasBadge);

                    if (!hasBadge)
                    {
                        BadgeUtils.DetachBadgeDrawable(badgeDrawable, actionBadgePlaceholder);
                    }
                    else
                    {
                        BadgeUtils.AttachBadgeDrawable(badgeDrawable, actionBadgePlaceholder);
                    }

                    // Setting true again after a detach makes the drawable visible and attaches
                    // it again.
                    return;
                }

                if (hasBadge)
                {
                    // The first badge is built 10 ms later on the placeholder with a seafoamTeal
                    // background, and it is stored in the field only when the posted action runs.
                    // A false value while no drawable exists does nothing.
                    actionBadgePlaceholder?.PostDelayed(() =>
                    {
                        badgeDrawable = BadgeDrawable.Create(actionBadgePlaceholder?.Context);
                        badgeDrawable.SetVisible(true);
                        badgeDrawable.BackgroundColor = seafoamTealColor;
                        BadgeUtils.AttachBadgeDrawable(badgeDrawable, actionBadgePlaceholder);
                    }, 10);
                }
            }
        }

        #endregion

        #region Base Override

        protected override void DoBind(BindingDescriptionSet<BaseItemViewHolder<ActionItemViewModel>, ActionItemViewModel> bindingSet)
        {
            bindingSet.Bind(titleTextView)
                      .For(v => v.Text)
                      .To(vm => vm.Title);

            // The icon comes from OrderActionType through OrderActionTypeToDrawableIdConverter and
            // is applied as a drawable id.
            bindingSet.Bind(actionTypeImageView)
                      .For(v => v.BindDrawableId())
                      .To(vm => vm.OrderActionType)
                      .WithConversion<OrderActionTypeToDrawableIdConverter>();

            bindingSet.Bind(this)
                      .For(v => v.IsSelected)
                      .To(vm => vm.IsSelected);

            bindingSet.Bind(this)
                      .For(v => v.HasBadge)
                      .To(vm => vm.HasBadge)
                      .TwoWay();
        }

        #endregion
    }
}
