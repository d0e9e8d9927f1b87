/*
 * Adapts a list of IDisplayAndValue items for a spinner. The closed spinner shows each item's
 * Display text, and the drop-down rows show its Value text, each with per-item colour and text
 * size and centred. Two lookups return the first item whose Display or Value matches a string,
 * ignoring case, together with its index.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Mobile.Core.Common.Droid.Views
{
    public class DisplayAndValueSpinner : ArrayAdapter<IDisplayAndValue>
    {
        /// <summary>
        /// The same list passed to the base adapter; the view methods read it by position and the
        /// lookups scan it.
        /// </summary>
        private IList<IDisplayAndValue> DisplayAndDropDownValueList;
        public DisplayAndValueSpinner(Context context, int resource, IList<IDisplayAndValue> DisplayAndDropDownValueList) : base(context, resource, DisplayAndDropDownValueList)
        {
            this.DisplayAndDropDownValueList = DisplayAndDropDownValueList;
        }

        /// <summary>
        /// Compares upper-cased strings, so "abc" matches "ABC". When nothing matches,
        /// FirstOrDefault gives the default tuple: a null item with position 0. Callers should
        /// therefore test the item, not the position.
        /// </summary>
        public (IDisplayAndValue item, int position) GetItemBasedOnDisplay(string Display)
        {
            var results = this.DisplayAndDropDownValueList.WithIndex().Where(x => x.val.Display.ToUpper() == Display?.ToUpper())
                .FirstOrDefault();
            return results;
        }
        
        /// <summary>
        /// Same lookup as GetItemBasedOnDisplay, but against Value.
        /// </summary>
        public (IDisplayAndValue item, int position) GetItemBasedOnValue(string Value)
        {
            var results = this.DisplayAndDropDownValueList.WithIndex().Where(x => x.val.Value.ToUpper() == Value?.ToUpper())
                .FirstOrDefault();
            return results;
        }

        /// <summary>
        /// The base call supplies the recycled or inflated row, which must be a TextView for the
        /// given resource; drop-down rows show Value in ValueColor.
        /// </summary>
        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            var objInstance = DisplayAndDropDownValueList[position];
            var txtview = base.GetDropDownView(position, convertView, parent) as TextView;
            txtview.SetTextColor(objInstance.ValueColor);
            txtview.TextSize = objInstance.TextSize;
            txtview.Text = objInstance.Value;
            txtview.Gravity = Android.Views.GravityFlags.Center;
            return txtview;
        }

        /// <summary>
        /// The closed spinner shows Display in DisplayColor.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var objInstance = DisplayAndDropDownValueList[position];
            var txtview = base.GetView(position, convertView, parent) as TextView;
            txtview.Text = objInstance.Display;
            txtview.SetTextColor(objInstance.DisplayColor);
            txtview.TextSize = objInstance.TextSize;
            txtview.Gravity = Android.Views.GravityFlags.Center;
            return txtview;
        }
    }
}
