/*
 * Keeps RecyclingBitmap entries in an Android LruCache whose limit is counted in bitmap bytes, and
 * collects each entry the cache drops or replaces in BitmapsRemoved, a list this class only adds
 * to. RecyclingBitmap counts how many places display its bitmap and keeps that count at zero or
 * above.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Java.Lang;
using LruCache = Android.Util.LruCache;

namespace Mobile.Core.Common.Droid
{
	public class BitmapLruCache : LruCache
	{
		public List<RecyclingBitmap> BitmapsRemoved { get; private set; }
		
		public BitmapLruCache(int maxSize) : base(maxSize)
		{
			BitmapsRemoved = new List<RecyclingBitmap>();
		}
	
		/// <summary>
		/// Returns whether the given thumbnail URL exists in the cache.
		/// </summary>
		public bool ContainsKey(string url)
		{
			// Uses Get, which also marks the entry as most recently used.
			return Get(url) != null;
		}
		
		protected override int SizeOf(Java.Lang.Object key, Java.Lang.Object value)
		{
			var bitmap = ((RecyclingBitmap) value).Bitmap;
			
			// AllocationByteCount, available from API 19, reports the full allocation even when a
			// reused bitmap is smaller. For example, a 100x100 ARGB_8888 bitmap counts 40,000
			// bytes against maxSize.
			if ((int) Android.OS.Build.VERSION.SdkInt >= 19)
				return bitmap.AllocationByteCount;
			else
				return bitmap.ByteCount;
		} 
		
		protected override void EntryRemoved(bool evicted, Java.Lang.Object key, Java.Lang.Object oldValue, Java.Lang.Object newValue)
		{
			// Called for evictions, explicit removals and replacements alike; the evicted flag is
			// ignored.
			BitmapsRemoved.Add(((RecyclingBitmap) oldValue));
		}
	}

	
	public class RecyclingBitmap : Java.Lang.Object
	{
		public Bitmap Bitmap;
		public readonly object Instance;

		int DisplayRefCount
		{
			get; set;
		}

		public bool IsDisplayed
		{
			get
			{
				return DisplayRefCount > 0;
			}
		}
		
		public void SetIsDisplayed(bool displayed)
		{
			// For example, showing a bitmap twice and hiding it three times gives counts of 1, 2,
			// 1, 0, and then -1, which is clamped back to 0.
			if (displayed)
			{
				DisplayRefCount++;
			}
			else
			{
				DisplayRefCount--;
			}

			// Check to prevent any possible negative ref counts
			if (DisplayRefCount < 0)
			{
				DisplayRefCount = 0;
			}
		}
		
		public bool HasValidBitmap()
		{
			return Bitmap != null && !(Bitmap.IsRecycled);
		}
	}
}
