/*
 * Loads a JSON list of form templates from a file in the template folder and shows it in three
 * sections: custom templates grouped by category, bookmarked templates and regulatory templates.
 * OnCreate reads and deserializes the file, builds three adapters wired to abstract callbacks that
 * subclasses supply, then binds the views and the search handlers. RefreshTemplatesList runs on
 * resume, on every search change or submit, and after UpdateTemplatesList. It filters the shared
 * AllFormManagerTemplate list by the current query and pushes the results into the adapters.
 * Clicking a section header calls ExpandCollapseView to show or hide that section's list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.Transitions;
using Mobile.Core.Common.Droid;
using Mobile.Core.Forms.Common;
using Mobile.Core.Forms.Common.Interfaces;
using Mobile.Core.Utilities;
using Newtonsoft.Json;
using TinyIoC;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace Mobile.Core.Forms.Droid
{
	/// <summary>
	/// Subclasses define what tapping a template, toggling a bookmark and choosing a bookmark icon
	/// do; this base handles loading, filtering and layout.
	/// </summary>
	public abstract class BaseFormTemplates : BaseCoreCompatActivity
	{
		[Inject]
		public IPathUtility PathUtility { get; set; }

		[Inject]
		public IFormsStrings FormsStrings { get; set; }

		protected override int LayoutResource => Resource.Layout.FormTemplates;

		protected override int ToolbarResource => Resource.Id.ToolbarForms;

		/// <summary>
		/// Resolves IPathUtility from the current container on every read, so it works without an
		/// instance, unlike the injected PathUtility property.
		/// </summary>
		public static string PDF_TEMPLATES_LIST_FILENAME =>
			TinyIoCContainer.Current.Resolve<IPathUtility>().GetAbsolutePath(DocumentPaths.Template, "formTemplatesList.txt");

		/// <summary>
		/// The unfiltered master list: filtering builds new lists and never changes this one, so
		/// clearing the search brings every template back. Only OnCreate and UpdateTemplatesList
		/// replace it.
		/// </summary>
		public List<CommonFormManagerTemplate> AllFormManagerTemplate { get; set; }

		/// <summary>
		/// Recomputed on every refresh from the filtered custom templates, so it holds only the
		/// categories that still have a match.
		/// </summary>
		public List<string> AllFormManagerTemplateCategories { get; set; }

		private FormTemplateCategoryListAdapter FormTemplateCategoryListAdapter { get; set; }

		private FormTemplateListAdapter FavoriteTemplateListAdapter { get; set; }

		private FormTemplateListAdapter RegulatoryTemplateListAdapter { get; set; }

		private RecyclerView CustomFormsRV { get; set; }

		private RecyclerView FavoritesFormsRV { get; set; }

		private RecyclerView RegulatoryFormsRV { get; set; }

		public SearchView TemplatesSearch { get; set; }

		private AppCompatImageView FavoriteFormsImageView { get; set; }

		private AppCompatImageView CustomFormsImageView { get; set; }

		private AppCompatImageView RegulatoryFormsImageView { get; set; }

		private LinearLayout BookmarkedSection { get; set; }

		private LinearLayout RegulatorySection { get; set; }

		private LinearLayout CustomSection { get; set; }

		private LinearLayout FormTemplateServiceHeaderLayout { get; set; }

		public TextView NoTemplatesText { get; set; }

		public NestedScrollView TemplateLayout { get; set; }

		/// <summary>
		/// Written by the search handlers and read by RefreshTemplatesList; it stays null until the
		/// first search event.
		/// </summary>
		public string SearchQueryTemplate { get; set; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// With no list file there is nothing to show, so the activity reports an error and
			// finishes; the return stops the rest of setup from reading a missing file.
			if(!PathUtility.FileExists(PDF_TEMPLATES_LIST_FILENAME))
			{
				ShowToast(FormsStrings.GenericError, ToastLength.Long);
				Finish();
				return;
			}

			// The file bytes are decoded as UTF-8 before Json.NET deserializes them.
			AllFormManagerTemplate = JsonConvert.DeserializeObject<List<CommonFormManagerTemplate>>(
				System.Text.Encoding.UTF8.GetString(PathUtility.ReadFile(PDF_TEMPLATES_LIST_FILENAME)));
			AllFormManagerTemplateCategories = FormUtilities.GetTemplateCategories(AllFormManagerTemplate);

			// The category adapter gets the full list up front, while the two list adapters start
			// empty and are filled by RefreshTemplatesList; all three share the same callbacks.
			FormTemplateCategoryListAdapter = new FormTemplateCategoryListAdapter(this, AllFormManagerTemplate,
				OnTemplateItemClick, OnBookmarkIconClick, GetBookmarkIcon);
			FavoriteTemplateListAdapter =
				new FormTemplateListAdapter(this, OnTemplateItemClick, OnBookmarkIconClick, GetBookmarkIcon);
			RegulatoryTemplateListAdapter =
				new FormTemplateListAdapter(this, OnTemplateItemClick, OnBookmarkIconClick, GetBookmarkIcon);

			NoTemplatesText = FindViewById<TextView>(Resource.Id.NoTemplatesText);
			NoTemplatesText.Text = FormsStrings.NoTemplates;

			TemplateLayout = FindViewById<NestedScrollView>(Resource.Id.TemplateLayout);
			CustomSection = FindViewById<LinearLayout>(Resource.Id.CustomSection);
			BookmarkedSection = FindViewById<LinearLayout>(Resource.Id.FavoriteSection);
			RegulatorySection = FindViewById<LinearLayout>(Resource.Id.RegulatorySection);
			FormTemplateServiceHeaderLayout = FindViewById<LinearLayout>(Resource.Id.FormTemplateServiceHeaderLayout);
			FormTemplateServiceHeaderLayout.FindViewById<AppCompatImageView>(Resource.Id.HeaderServiceTemplatesImageView)
				.ContentDescription = FormsStrings.AssociatedService;
			FormTemplateServiceHeaderLayout
				.FindViewById<TextView>(Resource.Id.RecommendedFormsText).Text = FormsStrings.RecommendedForms;
			FormTemplateServiceHeaderLayout
				.FindViewById<TextView>(Resource.Id.AssociatedServiceText).Text = FormsStrings.AssociatedService;

			CustomFormsRV = FindViewById<RecyclerView>(Resource.Id.CustomCategory);
			FavoritesFormsRV = FindViewById<RecyclerView>(Resource.Id.FavoriteTemplates);
			RegulatoryFormsRV = FindViewById<RecyclerView>(Resource.Id.RegulatoryTemplates);

			// Both section headers reuse the HeaderTemplatesImageView id, so the lookup is scoped
			// to each section layout rather than made on the whole activity.
			FavoriteFormsImageView =
				BookmarkedSection.FindViewById<AppCompatImageView>(Resource.Id.HeaderTemplatesImageView);
			FavoriteFormsImageView.ContentDescription = FormsStrings.FavoriteTemplates;
			RegulatoryFormsImageView =
				RegulatorySection.FindViewById<AppCompatImageView>(Resource.Id.HeaderTemplatesImageView);
			RegulatoryFormsImageView.ContentDescription = FormsStrings.FavoriteTemplates;

			BookmarkedSection.FindViewById<TextView>(Resource.Id.headerTitle).Text = FormsStrings.FavoriteTemplates;
			RegulatorySection.FindViewById<TextView>(Resource.Id.headerTitle).Text = FormsStrings.RegulatoryForms;

			// Only the favorites and regulatory headers toggle their lists; the custom section has
			// no click handler.
			BookmarkedSection.Click += (s, e) => ExpandCollapseView(FavoritesFormsRV, FavoriteFormsImageView);
			RegulatorySection.Click += (s, e) => ExpandCollapseView(RegulatoryFormsRV, RegulatoryFormsImageView);

			CustomFormsRV.SetLayoutManager(new LinearLayoutManager(this));
			CustomFormsRV.AddItemDecoration(new DividerItemDecoration(this, LinearLayoutManager.Vertical));
			CustomFormsRV.SetAdapter(FormTemplateCategoryListAdapter);

			FavoritesFormsRV.SetLayoutManager(new LinearLayoutManager(this));
			FavoritesFormsRV.AddItemDecoration(new DividerItemDecoration(this, LinearLayoutManager.Vertical));
			FavoritesFormsRV.SetAdapter(FavoriteTemplateListAdapter);

			RegulatoryFormsRV.SetLayoutManager(new LinearLayoutManager(this));
			RegulatoryFormsRV.AddItemDecoration(new DividerItemDecoration(this, LinearLayoutManager.Vertical));
			RegulatoryFormsRV.SetAdapter(RegulatoryTemplateListAdapter);

			TemplatesSearch = FindViewById<SearchView>(Resource.Id.TemplatesSearch);
			TemplatesSearch.QueryHint = FormsStrings.TypeToSearch;

			// Filters on every keystroke; marking the event handled consumes it.
			TemplatesSearch.QueryTextChange += (s, e) =>
			{
				SearchQueryTemplate = e.NewText;
				RefreshTemplatesList();
				e.Handled = true;
			};

			// Submit applies the final query, then drops focus from the search field.
			TemplatesSearch.QueryTextSubmit += (s, e) =>
			{
				SearchQueryTemplate = e.Query;
				RefreshTemplatesList();
				(s as SearchView).ClearFocus();
			};
		}

		public abstract void OnTemplateItemClick(CommonFormManagerTemplate arg);

		public abstract void OnBookmarkIconClick(CommonFormManagerTemplate arg);

		public abstract int GetBookmarkIcon(bool arg);

		protected override void OnResume()
		{
			base.OnResume();

			// Also does the first fill of the favorites and regulatory sections, and picks up
			// IsBookmarked values that changed since the last refresh.
			RefreshTemplatesList();

			EnsureRunOnUiThread(() => Toolbar.Title = FormsStrings.NewForm);
		}

		private void RefreshTemplatesList()
		{
			// IsRegulatory splits every template into exactly one of custom or regulatory.
			// Bookmarks cut across both, so a bookmarked template appears in favorites and also in
			// its own section.
			var customCategories =
				AllFormManagerTemplate.Where(t => !t.IsRegulatory).ToList(); //manage the custom categories section
			var bookmarkedTemplates =
				AllFormManagerTemplate.Where(t => t.IsBookmarked).ToList(); //manage the favorite section
			var regulatoryCategories =
				AllFormManagerTemplate.Where(t => t.IsRegulatory).ToList(); //manage the regulatory forms

			// Case-insensitive substring match on TemplateFormName: the query "safe" keeps "Site
			// Safety Check" but drops "Daily Log".
			if(!SearchQueryTemplate.IsEmpty())
			{
				customCategories = customCategories.Where(a => a.TemplateFormName
					.Contains(SearchQueryTemplate, StringComparison.InvariantCultureIgnoreCase)).ToList();
				bookmarkedTemplates = bookmarkedTemplates.Where(a => a.TemplateFormName
					.Contains(SearchQueryTemplate, StringComparison.InvariantCultureIgnoreCase)).ToList();
				regulatoryCategories = regulatoryCategories.Where(a => a.TemplateFormName
					.Contains(SearchQueryTemplate, StringComparison.InvariantCultureIgnoreCase)).ToList();
			}

			// Categories are derived after filtering, so a category with no matching template
			// drops out of the list.
			AllFormManagerTemplateCategories = FormUtilities.GetTemplateCategories(customCategories);

			// Each section is hidden when its filtered list is empty.
			CustomSection.Visible(!customCategories.IsEnumerableNullOrEmpty());
			BookmarkedSection.Visible(!bookmarkedTemplates.IsEnumerableNullOrEmpty());
			RegulatorySection.Visible(!regulatoryCategories.IsEnumerableNullOrEmpty());

			FavoriteTemplateListAdapter.SetItems(bookmarkedTemplates, x => x.TemplateFormName);
			FavoriteTemplateListAdapter.NotifyDataSetChanged();

			RegulatoryTemplateListAdapter.SetItems(regulatoryCategories, x => x.TemplateFormName);
			RegulatoryTemplateListAdapter.NotifyDataSetChanged();

			// The category adapter needs the filtered templates before it receives the category
			// names, and it is notified only after both are set.
			FormTemplateCategoryListAdapter.UpdateTempalatesList(customCategories);
			FormTemplateCategoryListAdapter.SetItems(AllFormManagerTemplateCategories, x => x);
			FormTemplateCategoryListAdapter.NotifyDataSetChanged();

			// The empty message appears only when all three lists come out empty, for example when
			// a query matches no template name at all.
			var showNoResultsMessage = customCategories.IsEnumerableNullOrEmpty()
			                           && bookmarkedTemplates.IsEnumerableNullOrEmpty()
			                           && regulatoryCategories.IsEnumerableNullOrEmpty();

			NoTemplatesText.Visible(showNoResultsMessage);
		}

		/// <summary>
		/// Replaces the master list; the refresh then reapplies whatever query is still in the
		/// search box.
		/// </summary>
		public void UpdateTemplatesList(List<CommonFormManagerTemplate> templates)
		{
			AllFormManagerTemplate = templates;
			AllFormManagerTemplateCategories = FormUtilities.GetTemplateCategories(templates);

			RefreshTemplatesList();
		}

		public void ExpandCollapseView(RecyclerView recyclerView, AppCompatImageView imageView)
		{
			// Only Gone counts as collapsed, so a list in any other state, Invisible included, is
			// collapsed on the next click. Expanding is immediate, while collapsing starts a
			// delayed transition first so that hiding the list animates.
			if(recyclerView.Visibility.Equals(ViewStates.Gone))
			{
				recyclerView.Visible(true);
				imageView.SetImageResource(Resource.Drawable.ic_section_arrow_down);
			}
			else
			{
				TransitionManager.BeginDelayedTransition(recyclerView);
				recyclerView.Visible(false);
				imageView.SetImageResource(Resource.Drawable.ic_section_arrow_up);
			}
		}
	}
}
