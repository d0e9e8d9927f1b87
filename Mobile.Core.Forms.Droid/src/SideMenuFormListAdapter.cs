/*
 * Lists the fields of a PDF form in a side panel, with required, auto-filled or customer labels.
 * Filled fields get a checkmark, and fields for which IsEditable returns false are dimmed with an
 * explaining sub-line. The form data drives these states, so CommonFormManagerFormData has to be
 * set before the first bind. PDFObjectSelected tracks the selected field. SetSelected sets it and
 * redraws, while a tap records it and calls the caller's handler, whose bool result is not used
 * here.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Common.Droid;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Common.Interfaces;
using TinyIoC;

namespace Mobile.Core.Forms.Droid
{
    public class SideMenuFormListAdapter : BaseCoreListAdapter<PDFObject>
    {
        private Func<PDFObject, bool> OnItemClickHandler { get; set; }

        /// <summary>
        /// These roles go to the editability check and are used to name the assigned role in the
        /// sub-line.
        /// </summary>
        private List<string> TechRoles { get; set; }

        public CommonFormManagerFormData CommonFormManagerFormData { get; set; }

        private PDFObject PDFObjectSelected { get; set; }

        private readonly IFormsStrings FormsStrings = TinyIoCContainer.Current.Resolve<IFormsStrings>();

        public SideMenuFormListAdapter(Context context, List<string> techRoles, Func<PDFObject, bool> onItemClick) : base(context)
        {
            OnItemClickHandler = onItemClick;
            TechRoles = techRoles;
        }

        public void SetSelected(PDFObject pDFObject)
        {
            PDFObjectSelected = pDFObject;
            NotifyDataSetChanged();
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var vh = holder as MenuFormListItemViewHolder;
            var item = Items[position];
            vh.FieldName.Text = item.GetDisplayName();

            vh.ItemView.AddClickHandler(() => OnItemClick(position, holder), 1000);

            // Bind first sets defaults from the field itself, then the filled check and the
            // editability check override them in that order. Where both touch the same view, the
            // later check wins.
            vh.FieldRequired.Visible(item.Required);
            vh.FieldAuto.Visible(item.IsAutoFill());
            vh.FieldState.Visible(false);
            vh.FieldSubName.Visible(false);
            vh.FieldCustomer.Visible(item.IsFieldCustomer());

            vh.FieldCustomer.Text = FormsStrings.Customer;
            vh.FieldAuto.Text = FormsStrings.Auto;
            vh.FieldRequired.Text = FormsStrings.Required;

            // A filled field drops its Required and Auto badges in favour of the checkmark.
            if (CommonFormManagerFormData.IsFieldFilled(item.FieldName))
            {
                vh.FieldRequired.Visible(false);
                vh.FieldAuto.Visible(false);
                vh.FieldState.SetImageDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.ic_checkmark_svg));
                vh.FieldState.Visible(true);
                vh.FieldSubName.Visible(false);
                vh.FieldName.Alpha = 1;
            }

            // Example: a filled field that is not editable keeps the checkmark but ends with its
            // name at 0.6 alpha and a visible sub-line, because this block runs after the filled
            // one.
            if (!item.IsEditable(TechRoles, CommonFormManagerFormData.Status, false))
            {
                vh.FieldAuto.Visible(false);
                vh.FieldSubName.Visible(true);
                vh.FieldName.Alpha = 0.6f;
                vh.FieldSubName.Alpha = 0.6f;

                // The sub-line text is picked in order: read-only first, then a blank line when
                // Status is 3 and the field has no EditAfterCustomerSign, otherwise the assigned
                // role formatted into AssignedTo.
                if (item.ReadOnly)
                {
                    vh.FieldSubName.Text = FormsStrings.ReadOnly;
                }
                else if (CommonFormManagerFormData.Status == 3 && !item.EditAfterCustomerSign)
                {
                    vh.FieldSubName.Text = string.Empty;
                }
                else
                {
                    vh.FieldSubName.Text = string.Format(FormsStrings.AssignedTo, item.GetAssignedToRoleAsString(TechRoles));
                }
            }
            else
            {
                vh.FieldSubName.Visible(false);
                vh.FieldName.Alpha = 1;
            }

            // Matches by FieldId, so a different PDFObject instance for the same field is still
            // highlighted; with nothing selected, no row is.
            vh.ItemView.Selected = (PDFObjectSelected != null && item.FieldId == PDFObjectSelected.FieldId);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            return new MenuFormListItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.SidePanelFieldItem, parent, false));
        }

        /// <summary>
        /// Stores the selection without a redraw, so the highlight moves only on the next bind or
        /// SetSelected call.
        /// </summary>
        protected void OnItemClick(int position, RecyclerView.ViewHolder holder)
        {
            var item = Items[position];
            PDFObjectSelected = item;
            OnItemClickHandler?.Invoke(item);
        }
    }

    public class MenuFormListItemViewHolder : RecyclerView.ViewHolder
    {
        public TextView FieldRequired { get; private set; }

        public TextView FieldAuto { get; private set; }

        public TextView FieldName { get; private set; }

        public TextView FieldSubName { get; private set; }

        public ImageView FieldState { get; private set; }

        public TextView FieldCustomer { get; private set; }

        public MenuFormListItemViewHolder(View itemView) : base(itemView)
        {
            FieldState = itemView.FindViewById<ImageView>(Resource.Id.FieldState);
            FieldAuto = itemView.FindViewById<TextView>(Resource.Id.FieldAuto);
            FieldCustomer = itemView.FindViewById<TextView>(Resource.Id.FieldCustomer);
            FieldName = itemView.FindViewById<TextView>(Resource.Id.FieldName);
            FieldRequired = itemView.FindViewById<TextView>(Resource.Id.FieldRequired);
            FieldSubName = itemView.FindViewById<TextView>(Resource.Id.SubFieldName);
        }
    }
}
