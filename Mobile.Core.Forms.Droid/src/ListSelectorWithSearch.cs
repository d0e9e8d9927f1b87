/*
 * Shows a list of value/description pairs handed over as JSON in the launching intent, lets the
 * user narrow it by typing in a search bar, and returns the chosen pair. OnCreate reads the
 * extras, wires the RecyclerView to a single-selection adapter and hooks the search bar to
 * TextChanged. Typing goes through DelayedSearcher, which calls Refresh with the filter text.
 * Refresh rebuilds the adapter items with Done as the tap callback. Done puts the pair and its
 * position in the full list into the result intent and finishes the activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Mobile.Core.Common.Droid;
using Mobile.Core.Forms.Common.Interfaces;
using Newtonsoft.Json;
using TinyIoC;

namespace Mobile.Core.Forms.Droid
{
	[Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
	public class ListSelectorWithSearch : BaseCoreCompatActivity
	{
		protected override int LayoutResource => Resource.Layout.ListSelectorWithSearchOverlay;
		protected override int ToolbarResource => Resource.Id.ToolbarForms;

		private readonly IFormsStrings FormsStrings = TinyIoCContainer.Current.Resolve<IFormsStrings>();

		/// <summary>
		/// Intent extra keys: LOOKUP_DATA and TITLE_SCREEN_SELECTION are read on start, and
		/// LOOKUP_DATA_SELECTED and LOOKUP_DATA_INDEX_SELECTED are written into the result.
		/// </summary>
		public static readonly string LOOKUP_DATA = "LOOKUP_DATA";
		public static readonly string TITLE_SCREEN_SELECTION = "TITLE_SCREEN_SELECTION";
		public static readonly string LOOKUP_DATA_SELECTED = "LOOKUP_DATA_SELECTED";
		public static readonly string LOOKUP_DATA_INDEX_SELECTED = "LOOKUP_DATA_INDEX_SELECTED";

		public List<(string Value, string Description)> LookupData { get; set; }

		SingleSelectionAdapter <(string Value, string Description)> Adapter { get; set; }
		private SearchSlideBarOverlay SearchBarOverlay;
		private DelayedSearcher DelayedSearcher { get; set; }
		private string ToolbarTitle { get; set; }

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// When the extra is missing, LookupData stays at whatever it already holds, which is
			// null for a fresh activity.
			if (Intent.Extras?.GetString(LOOKUP_DATA) != null)
			{
				LookupData = JsonConvert.DeserializeObject<List<(string Value, string Description)>>(Intent.Extras.GetString(LOOKUP_DATA, null));
			}

			ToolbarTitle = Intent.Extras.GetString(TITLE_SCREEN_SELECTION, null);

			Adapter = new SingleSelectionAdapter<(string Value, string Description)>(this);

			var recyclerView = FindViewById<RecyclerView>(Resource.Id.RecyclerView);

			recyclerView.AddItemDecoration(new RecyclerViewItemDecoration(this));
			recyclerView.SetLayoutManager(new LinearLayoutManager(this));
			recyclerView.SetAdapter(Adapter);

			SetUpSearchBar();

			// Refresh is the callback, so each debounced search string becomes the filter
			// argument; 250 is the delay value handed to DelayedSearcher.
			DelayedSearcher = new DelayedSearcher(250, Refresh);

			// No filter here, so the first render shows the whole list.
			Refresh();
		}

		private void SetUpSearchBar()
		{
			SearchBarOverlay = FindViewById<SearchSlideBarOverlay>(Resource.Id.SearchBarOverlay);
			SearchBarOverlay.InitSearchBarInExternalList(FormsStrings.SearchBarHint, FormsStrings.SearchBarHint, TextChanged);
		}

		private void Refresh(string filter = null)
		{
			// Only Value is searched, as a case-insensitive substring, so filter "ab" keeps Value
			// "CAB". An empty filter keeps every item. The query is lazy and is enumerated when
			// the adapter reads it.
			var results = !filter.IsEmpty() ? LookupData.Where(x => x.Value.Contains(filter, StringComparison.InvariantCultureIgnoreCase)) : LookupData;

			// Refresh is reached both from OnCreate and from the DelayedSearcher callback, so view
			// updates are marshalled onto the UI thread.
			RunOnUiThread(() =>
			{
				Toolbar.Title = ToolbarTitle;
				Adapter.SetItems(results, Done, a => a.Value, b => b.Description);
				Adapter.NotifyDataSetChanged();
			});
		}

		private void Done((string Value, string Description) tupla)
		{
			var resultIntent = new Android.Content.Intent();

			resultIntent.PutExtra(LOOKUP_DATA_SELECTED, JsonConvert.SerializeObject(tupla));
			// The index is taken from the full LookupData, not the filtered view. Tuple equality
			// compares both fields. With duplicates the first match wins, and the result is -1 if
			// nothing matches.
			var position = LookupData.FindIndex(a => a == tupla); // Must use FindIndex because Android serialize does not serialize tuples properly
			resultIntent.PutExtra(LOOKUP_DATA_INDEX_SELECTED, position);

			SetResult(Result.Ok, resultIntent);

			SearchBarOverlay.SearchBarPopupDismiss();

			Finish();
		}

		void TextChanged(string text)
		{
			DelayedSearcher.Search(text);
		}

		protected override void OnDestroy()
		{
			// The null check covers an activity destroyed before OnCreate created the searcher.
			DelayedSearcher?.Dispose();

			base.OnDestroy();
		}
	}
}
