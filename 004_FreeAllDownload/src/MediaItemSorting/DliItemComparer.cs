/*
 * Orders DliItem objects by a sort key and direction held in two fields, which default to
 * ascending by id. Compare picks the key, compares either the items' own Duration or Title or
 * values read from UserData cast to DliItemInfo, and then keeps or flips the sign to match the
 * direction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace MediaItemSorting
{
	internal class DliItemComparer : IComparer<DliItem>
	{
		private MediaFormatHelper.SortType sortType;
		private SortOrder sortOrder;

		internal DliItemComparer()
		{
			SetSortOrder(SortOrder.Ascending);
			SetSortType(MediaFormatHelper.SortType.ById);
		}

		internal MediaFormatHelper.SortType GetSortType()
		{
			return sortType;
		}

		internal void SetSortType(MediaFormatHelper.SortType value)
		{
			sortType = value;
		}

		internal SortOrder GetSortOrder()
		{
			return sortOrder;
		}

		internal void SetSortOrder(SortOrder value)
		{
			sortOrder = value;
		}

		public int Compare(DliItem x, DliItem y)
		{
			int comparisonResult = 0;
			// The as cast yields null when UserData is not a DliItemInfo. The try blocks below
			// then catch the resulting exception and treat the pair as equal.
			DliItemInfo mediaFile1 = x.UserData as DliItemInfo;
			DliItemInfo mediaFile2 = y.UserData as DliItemInfo;

			switch (GetSortType())
			{
				case MediaFormatHelper.SortType.ByDuration:
					// NaN is neither less than nor greater than any value, so a NaN duration falls
					// through to 0.
					double duration = x.Duration;
					double duration2 = y.Duration;
					if (duration < duration2)
					{
						comparisonResult = -1;
					}
					else if (duration > duration2)
					{
						comparisonResult = 1;
					}
					else
					{
						comparisonResult = 0;
					}

					break;

				case MediaFormatHelper.SortType.BySize:
					try
					{
						// Any exception thrown while reading either size makes the two items
						// compare as equal.
						ulong x1 = mediaFile1.GetSelectedFormat().Size;
						ulong x2 = mediaFile2.GetSelectedFormat().Size;

						if (x1 < x2)
						{
							comparisonResult = -1;
						}
						else
						{
							comparisonResult = x1 > x2 ? 1 : 0;
						}
					}
					catch (Exception)
					{
						comparisonResult = 0;
					}

					break;

				case MediaFormatHelper.SortType.ByUploadDate:
					try
					{
						comparisonResult = mediaFile1.UploadDate.CompareTo(mediaFile2.UploadDate);
					}
					catch (Exception)
					{
						comparisonResult = 0;
					}

					break;

				case MediaFormatHelper.SortType.ByDownloadDate:
					try
					{
						comparisonResult = mediaFile1.DownloadDate.CompareTo(mediaFile2.DownloadDate);
					}
					catch (Exception)
					{
						comparisonResult = 0;
					}

					break;

				case MediaFormatHelper.SortType.ById:
					try
					{
						comparisonResult = mediaFile1.VideoIndex.CompareTo(mediaFile2.VideoIndex);
					}
					catch (Exception)
					{
						comparisonResult = 0;
					}

					break;

				case MediaFormatHelper.SortType.ByTitle:
					if (x.Title.CompareTo(y.Title) < 0)
					{
						comparisonResult = -1;
					}
					else
					{
						comparisonResult = x.Title.CompareTo(y.Title) > 0 ? 1 : 0;
					}

					break;

				default:
					comparisonResult = 0;
					break;
			}

			// For example, sizes 10 and 20 give -1. Descending turns that into 1, so the larger
			// item sorts first.
			if (GetSortOrder() == SortOrder.Ascending)
			{
				return comparisonResult;
			}

			if (GetSortOrder() == SortOrder.Descending)
			{
				return -comparisonResult;
			}

			// Any other order value, such as None, makes every pair compare as equal.
			return 0;
		}
	}
}
