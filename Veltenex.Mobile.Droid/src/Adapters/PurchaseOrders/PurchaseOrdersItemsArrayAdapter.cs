/*
 * Wraps PoWorkOrder values in an Android ArrayAdapter and draws each one as a plain TextView. A
 * null array at construction gives an empty adapter. Items reads and replaces the contents, and
 * ItemCount exposes Count.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Veltenex.Mobile.Core.Entities.PurchaseOrders;

namespace Veltenex.Mobile.Droid.Adapters.PurchaseOrders;

/// <summary>
/// The work orders linked to a purchase order, one text row each ("Order #1042 · Repair").
/// </summary>
public class PurchaseOrdersItemsArrayAdapter(Context context, int resource, PoWorkOrder[] items)
    : ArrayAdapter<PoWorkOrder>(context, resource, items?.ToList() ?? new List<PoWorkOrder>())
{
    public IEnumerable<PoWorkOrder> Items
    {
        // Builds a lazy sequence over positions 0 to Count-1, so it reflects the contents at the
        // time it is enumerated.
        get => Enumerable.Range(0, Count).Select(GetItem);
        set
        {
            // Clears before adding; a null value leaves the adapter empty.
            Clear();
            foreach (var workOrder in value ?? [])
            {
                Add(workOrder);
            }
        }
    }

    public int ItemCount => Count;

    public override View GetView(int position, View convertView, ViewGroup parent)
    {
        var workOrder = GetItem(position);
        var textView = convertView as TextView ?? new TextView(Context);
        // When HasData is false, only NumberTitle is shown, without the separator.
        textView.Text = workOrder.HasData ? $"{workOrder.NumberTitle} · {workOrder.WorkTypeDesc}" : workOrder.NumberTitle;
        return textView;
    }
}
