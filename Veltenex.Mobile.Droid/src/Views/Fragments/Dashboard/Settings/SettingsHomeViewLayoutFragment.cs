/*
 * Shows a settings page where the user picks one of two home layouts, separate or combined, each
 * drawn as an option row with a title, a description and a radio button. InitView finds the
 * toolbar title and both rows; DoBind then fills their texts from the view model, sends a click on
 * either row to the same toggle command, and binds IsSeparateLayout one way from the view model.
 * The view model stays the source of truth: the radio buttons change only when it pushes a new
 * IsSeparateLayout value back through that binding.
 */
using Android.Util;
using Android.Views;
using Mobile.Core.Mvvm.Droid.Bindings.Extensions;
using Mobile.Core.Mvvm.Droid.Views.Fragments;
using Veltenex.Mobile.Core.ViewModels.Settings;
using Veltenex.Mobile.Droid.Views.Abstract;
using Veltenex.Mobile.Droid.Views.Activities;
using Mobile.Core.Mvvm.Common.Bindings.Base;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;

namespace Veltenex.Mobile.Droid.Views.Fragments.Dashboard.Settings;

public class SettingsHomeViewLayoutFragment : SMBaseClosableFragment<SettingsHomeViewLayoutViewModel>
{
    /// <summary>
    /// Equals int.MinValue and is used only as the value of ToolbarBackButtonResId.
    /// </summary>
    private const int DefaultToolbarId = -2147483648;
    
    private bool isSeparateLayout;
    
    private TextView toolbarTitleTextView;

    private ConstraintLayout option1Layout;
    private TextView option1TitleTextView;
    private TextView option1DescriptionTextView;
    private RadioButton option1RadioButton;
    
    private ConstraintLayout option2Layout;
    private TextView option2TitleTextView;
    private TextView option2DescriptionTextView;
    private RadioButton option2RadioButton;
    
    /// <summary>
    /// The setter touches both radio buttons, so InitOptionViews must have run before any value
    /// arrives. The buttons are kept opposite: true checks option 1 and clears option 2, false does
    /// the reverse.
    /// </summary>
    public bool IsSeparateLayout
    {
        get => isSeparateLayout;
        set
        {
            SetField(ref isSeparateLayout, value);
            option1RadioButton.Checked = isSeparateLayout;
            // Skips the check animation so the button shows its new state at once.
            option1RadioButton.JumpDrawablesToCurrentState();
            
            option2RadioButton.Checked = !isSeparateLayout;
            option2RadioButton.JumpDrawablesToCurrentState();
        }
    }
    
    protected override int ResourceLayoutId => Resource.Layout.fragment_settings_home_layout;
    protected override int ToolbarBackButtonResId => DefaultToolbarId;
    
    protected override void InitView()
    {
        base.InitView();

        InitToolbarContent();
        InitOptionViews();
    }

    protected override void DoBind(BaseBindingDescriptionSet<BaseFragment<SettingsHomeViewLayoutViewModel>, SettingsHomeViewLayoutViewModel> bindingSet)
    {
        base.DoBind(bindingSet);

        bindingSet.Bind(toolbarTitleTextView)
            .For(v => v.Text)
            .To(vm => vm.Title);
        
        // Both rows invoke the same toggle command, so clicking the row that is already selected
        // still fires it; the resulting state comes from the view model.
        bindingSet.Bind(option1Layout)
            .For(v => v.BindClick())
            .To(vm => vm.ToggleHomeLayoutCommand);
        
        bindingSet.Bind(option1TitleTextView)
            .For(v => v.Text)
            .To(vm => vm.SeparateTitle);
        
        bindingSet.Bind(option1DescriptionTextView)
            .For(v => v.Text)
            .To(vm => vm.SeparateDescription);
        
        // One way only: the view model's value sets this property, and the view never writes it
        // back.
        bindingSet.Bind(this)
            .For(v => v.IsSeparateLayout)
            .To(vm => vm.IsSeparateLayout)
            .OneWay();
        
        bindingSet.Bind(option2Layout)
            .For(v => v.BindClick())
            .To(vm => vm.ToggleHomeLayoutCommand);
        
        bindingSet.Bind(option2TitleTextView)
            .For(v => v.Text)
            .To(vm => vm.CombinedTitle);
        
        bindingSet.Bind(option2DescriptionTextView)
            .For(v => v.Text)
            .To(vm => vm.CombinedDescription);
    }

    private void InitToolbarContent()
    {
        toolbarTitleTextView = View.FindViewById<TextView>(Resource.Id.generic_toolbar__logo_image_view);
    }

    private void InitOptionViews()
    {
        // Both option rows contain children with the same ids, so each child lookup is scoped to
        // its own row; searching from View instead would return the first row's child for both.
        option1Layout = View.FindViewById<ConstraintLayout>(Resource.Id.fragment_splash__option_1_layout);
        option1TitleTextView = option1Layout.FindViewById<TextView>(Resource.Id.layout_fragment_settings_option__title_text_view);
        option1DescriptionTextView = option1Layout.FindViewById<TextView>(Resource.Id.layout_fragment_settings_option__description_text_view);
        option1RadioButton = option1Layout.FindViewById<RadioButton>(Resource.Id.layout_fragment_settings_option__radio_button);
        
        option2Layout = View.FindViewById<ConstraintLayout>(Resource.Id.fragment_splash__option_2_layout);
        option2TitleTextView = option2Layout.FindViewById<TextView>(Resource.Id.layout_fragment_settings_option__title_text_view);
        option2DescriptionTextView = option2Layout.FindViewById<TextView>(Resource.Id.layout_fragment_settings_option__description_text_view);
        option2RadioButton = option2Layout.FindViewById<RadioButton>(Resource.Id.layout_fragment_settings_option__radio_button);
    }
}
