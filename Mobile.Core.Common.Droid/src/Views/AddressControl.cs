/*
 * Vertical LinearLayout that inflates five address EditTexts, sets their hints from
 * ICommonStrings, and applies the optional marginsBetweenControls attribute as bottom margins
 * between them. Entered values can be read back as an Android Address or as a comma-separated
 * line.
 */
using System.Linq;
using Android.Content;
using Android.Locations;
using Android.Util;
using Android.Views;
using Android.Widget;
using Mobile.Core.Interfaces;

namespace Mobile.Core.Common.Droid.Views
{
    public class AddressControl: LinearLayout
    {
        public EditText Street { get; private set; }
        public EditText SuiteOrAppt { get; private set; }
        public EditText City { get; private set; }
        public EditText ZipCode { get; private set; }
        public EditText StateOrProvidence { get; private set; }

        public ICommonStrings CommonStrings = TinyIoC.TinyIoCContainer.Current.Resolve<ICommonStrings>();


        public AddressControl(Context context)
            : base(context)
        {
            Initialize(context);
        }

        public AddressControl(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public AddressControl(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(context, attrs);
        }

        private void Initialize(Context context, IAttributeSet attrs = null)
        { 
            // With null attrs, from the one-argument constructor, the styled attributes give
            // defaults, so the margin becomes 0.
            var typedArray = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.AddressControl, 0, 0);
            Orientation = Android.Widget.Orientation.Vertical;
            LayoutInflater.From(context).Inflate(Resource.Layout.AddressControl, this, true);
            
            Street = FindViewById<EditText>(Resource.Id.Street);
            SuiteOrAppt = FindViewById<EditText>(Resource.Id.SuiteOrAppt);
            City = FindViewById<EditText>(Resource.Id.City);
            ZipCode = FindViewById<EditText>(Resource.Id.ZipCode);
            StateOrProvidence = FindViewById<EditText>(Resource.Id.StateOrProvidence);
            // The dimension is converted to pixels, with 0 when the attribute is absent.
            var marginSize = typedArray.GetDimensionPixelSize(Resource.Styleable.AddressControl_marginsBetweenControls, 0);
            SetMarginsBetweenControls(marginSize);
            Street.Hint = CommonStrings.StreetRequired;
            SuiteOrAppt.Hint = CommonStrings.SuiteOrAppt;
            City.Hint = CommonStrings.CityRequired;
            StateOrProvidence.Hint = CommonStrings.StateOrProvidenceRequired;
            ZipCode.Hint = CommonStrings.ZipCodeRequired;
        }
        
        public void SetMarginsBetweenControls(int margins)
        {
            // Range(0, ChildCount - 1) covers every direct child except the last, so the final
            // field gets no bottom margin; five children give indexes 0 to 3.
            Enumerable.Range(0, ChildCount - 1).ForEach(index =>
            {
                var layoutParams = GetChildAt(index).LayoutParameters as LayoutParams;
                layoutParams.BottomMargin = margins;
            });
        }
        
        public Address Address()
        {
            // Uses the first configured locale. Only postal code, state or province, and city are
            // filled; street and suite are not set.
            return new Address(Resources.Configuration.Locales.Get(0))
            {
                PostalCode = ZipCode.Text,
                AdminArea = StateOrProvidence.Text,
                Locality = City.Text
            };
        }

        public string BuildAddressString()
        {
            // Joins street, city and state, for example "1 Main St, Springfield, IL"; suite and
            // ZIP are left out.
            return $"{Street.Text}, {City.Text}, {StateOrProvidence.Text}";
        }
    } 
}
