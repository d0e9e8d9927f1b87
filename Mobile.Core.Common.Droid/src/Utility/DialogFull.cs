/*
 * Builds a full-screen list of choices. DialogFullBuilder creates the builder, SetTitle and
 * SetList record the title and the (view, action) rows, and Show creates an AlertDialog, stretches
 * its window, shows it and then swaps in the DialogFull layout. Show then reads the colours,
 * background, floating-button image and row gravity from the StyleResource attributes, fills the
 * title and ChoiceList, and makes the floating button dismiss the dialog. BuildChoiceView makes a
 * row with an optional left or right icon, dimmed and unclickable when disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Google.Android.Material.FloatingActionButton;
using Mobile.Core.Common.Droid.Utility.Extensions;

namespace Mobile.Core.Common.Droid.Utility;

//Utility to create the options case
public class DialogFull : AlertDialog.Builder
{
    private string Title;

    /// <summary>
    /// Enumerated once per Show inside SetUpTable; its views are added to the layout, so they must
    /// not already have a parent.
    /// </summary>
    private IEnumerable<(View view, Action action)> ViewsAndActions;
    
    /// <summary>
    /// Style whose DialogFull attributes GetStyle reads; the dialog's own theme is always
    /// Resource.Style.DialogFull.
    /// </summary>
    private int StyleResource;

    public static DialogFull DialogFullBuilder(Context context, int StyleResource) => new DialogFull(context, StyleResource);

    public static View BuildChoiceView(Context context, Drawable drawable, string strLabel, IconOn iconPlacement = IconOn.LEFT, bool enabled = true)
    {
        var view = LayoutInflater.From(context).Inflate(Resource.Layout.DialogFullChoice, null);
        var label = view.FindViewById<TextView>(Resource.Id.Label);
        label.Text = strLabel;
        // Only one of the left or right drawable slots gets the icon; the top and bottom slots
        // stay empty.
        label.SetCompoundDrawablesWithIntrinsicBounds(iconPlacement == IconOn.LEFT ? drawable : null, null, iconPlacement == IconOn.RIGHT ? drawable : null, null);
        // Disabled rows are drawn at half opacity and, with Enabled false, get no click handler in
        // SetUpTable.
        label.Alpha = enabled ? 1f : 0.5f;
        view.Enabled = enabled;
        return view;
    }
    
    /// <summary>
    /// Private, so instances come only from DialogFullBuilder.
    /// </summary>
    private DialogFull(Context context, int StyleResource) : base(context, Resource.Style.DialogFull)
    {
        this.StyleResource = StyleResource;
        Title = "";
        ViewsAndActions = [];
    }
    
    public DialogFull SetTitle(string Title)
    {
        this.Title = Title;
        return this;
    }

    public DialogFull SetList(IEnumerable<(View view, Action action)> viewsAndActions)
    {
        ViewsAndActions = viewsAndActions;
        return this;
    }
    
    public override AlertDialog Show()
    {
        var dialog = Create();
        // Requested before Show and SetContentView, because Android needs window features set
        // before content is added.
        dialog.RequestWindowFeature(1); //Hide Tittle
        
        //Full Screen
        var window = dialog.Window;
        // Width and height are set to match the parent before Show so the dialog fills the screen.
        window.Attributes.Width = ViewGroup.LayoutParams.MatchParent;
        window.Attributes.Height = ViewGroup.LayoutParams.MatchParent;
        
        dialog.Show();
        // Set after Show so it replaces the content the AlertDialog installed while showing; every
        // FindViewById below relies on this layout.
        dialog.SetContentView(Resource.Layout.DialogFull);
        
        var style = GetStyle();
        
        //From built style from resource
        if(style.Background != null)
            SetUpBackground(dialog, style.Background);
        
        SetUpTitle(dialog, style.TitleColor);
        SetUpTable(dialog, style.Gravity);
        SetUpFloatingButton(dialog, style.FloatingButtonColor, style.FloatingButtonImage);

        // Tapping the floating button dismisses the dialog.
        dialog.FindViewById<FloatingActionButton>(Resource.Id.fab).AddClickHandler(dialog.Dismiss);
        
        return dialog;
    }
    
    private DialogFullStyle GetStyle()
    {
        // Attributes are read from StyleResource, not from the dialog theme; missing colours fall
        // back to 0 and a missing image to resource id 0.
        var typedArray = this.Context.ObtainStyledAttributes(StyleResource, Resource.Styleable.DialogFull);
        var backgroundDrawable = typedArray.GetDrawable(Resource.Styleable.DialogFull_dialogFullBackground);
        var titleColor = typedArray.GetColor(Resource.Styleable.DialogFull_dialogFullTitleColor, 0);
        var floatingButtonColor = typedArray.GetColor(Resource.Styleable.DialogFull_dialogFullFloatingButtonColor, 0);
        var floatingButtonImage = typedArray.GetResourceId(Resource.Styleable.DialogFull_dialogFullFloatingButtonImage, 0);
        // Read as an int and cast to GravityFlags below; 5 is used when the attribute is missing.
        var gravity = typedArray.GetInt(Resource.Styleable.DialogFull_gravity, 5);
        var style = new DialogFullStyle(backgroundDrawable, titleColor, floatingButtonColor, floatingButtonImage, (Android.Views.GravityFlags) gravity);
        // Recycled only after every value is read, because a recycled TypedArray must not be used
        // again.
        typedArray.Recycle();
        
        return style;
    }
    
    private void SetUpBackground(AlertDialog dialog, Drawable backgroundResource)
    {
        dialog.FindViewById<ViewGroup>(Resource.Id.Background).Background = backgroundResource;
    }
    
    private void SetUpTitle(AlertDialog dialog, Color titleColor)
    {
        var txtTitle = dialog.FindViewById<TextView>(Resource.Id.Title);
        txtTitle.Text = Title;
        txtTitle.SetTextColor(titleColor);
    }

    private void SetUpTable(AlertDialog dialog, GravityFlags gravity)
    {
        // Select is lazy, so click handlers are attached while the foreach below enumerates, once
        // per view.
        var viewsListFixed = ViewsAndActions.Select(x =>
        {
            (View view, Action action) = x;
            if (view.Enabled)
            {
                view.Click += (_, args) =>
                {
                    action?.Invoke();
                };
            }
            return view;
        });
        
        var choiceList = dialog.FindViewById<LinearLayout>(Resource.Id.ChoiceList);
        foreach (var view in viewsListFixed)
        {
            // Each row wraps its content, and the style's gravity positions it inside ChoiceList.
            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            layoutParams.Gravity = gravity;
            choiceList.AddView(view, layoutParams);
        }
    }

    private void SetUpFloatingButton(AlertDialog dialog, Color buttonColor, int imageResource)
    {
        var fab = dialog.FindViewById<FloatingActionButton>(Resource.Id.fab);
        // ValueOf gives one tint colour for every button state.
        fab.BackgroundTintList = ColorStateList.ValueOf(buttonColor);
        fab.SetImageResource(imageResource);
    }
    
    public enum IconOn
    {
        LEFT,
        RIGHT
    }
    
    public class DialogFullStyle
    {
        public Drawable Background { get; }
        public Color TitleColor { get; }
        public Color FloatingButtonColor { get; }
        public int FloatingButtonImage { get; }
        public int BackgroundDrawable { get; }
        public GravityFlags Gravity { get; }

        public DialogFullStyle(Drawable background, Color titleColor, Color floatingButtonColor, int floatingButtonImage, 
            GravityFlags itemListGravity = GravityFlags.Right)
        {
            Background = background;
            TitleColor = titleColor;
            FloatingButtonColor = floatingButtonColor;
            FloatingButtonImage = floatingButtonImage;
            Gravity = itemListGravity;
        }
    }
}
