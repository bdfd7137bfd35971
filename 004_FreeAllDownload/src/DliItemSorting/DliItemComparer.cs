/*
 * Orders DliItem objects by one field chosen at run time, then applies an ascending, descending or
 * no order. Compare reads the sort type and sort order through their getters on every call, so
 * callers set both with SetSortType and SetSortOrder before a sort starts and leave them alone
 * during it. Fields read from the attached DliItemInfo are guarded, so a missing or failing value
 * makes the pair compare equal. Title and duration come straight from the items.
 */
namespace DliItemSorting
{
    using AlnoZa.Utils;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    internal class DliItemComparer : IComparer<DliItem>
    {
        /// <summary>
        /// With no setter called, items sort ascending by video index.
        /// </summary>
        private MediaFormatHelper.SortType sortType = MediaFormatHelper.SortType.ById;
        private System.Windows.Forms.SortOrder sortOrder = System.Windows.Forms.SortOrder.Ascending;

        /// <summary>
        /// Casts both arguments to string and uses the culture-sensitive string.CompareTo; a
        /// non-string argument throws InvalidCastException.
        /// </summary>
        internal static int CompareTitles(object obj1, object obj2)
        {
            return ((string) obj1).CompareTo((string) obj2);
        }

        public int Compare(DliItem xObj, DliItem yObj)
        {
            int num = 0;
            // UserData that is not a DliItemInfo gives null here; the guarded branches below catch
            // the resulting exception and treat the pair as equal.
            DliItemInfo userData = xObj.UserData as DliItemInfo;
            DliItemInfo info2 = yObj.UserData as DliItemInfo;
            MediaFormatHelper.SortType sortField = this.GetSortType();
            if (sortField == MediaFormatHelper.SortType.ById)
            {
                try
                {
                    num = userData.VideoIndex.CompareTo(info2.VideoIndex);
                }
                catch (Exception)
                {
                    num = 0;
                }
            }
            else if (sortField == MediaFormatHelper.SortType.ByTitle)
            {
                // The title result is reduced to -1, 0 or 1 before the order is applied.
                int titleResult = CompareTitles(xObj.Title, yObj.Title);
                if (titleResult < 0)
                {
                    num = -1;
                }
                else if (titleResult > 0)
                {
                    num = 1;
                }
                else
                {
                    num = 0;
                }
            }
            else if (sortField == MediaFormatHelper.SortType.BySize)
            {
                try
                {
                    // Sizes are unsigned, so they are compared with < and > rather than
                    // subtracted; 10 against 20 gives -1.
                    ulong num2 = userData.GetSelectedFormat().Size;
                    ulong num4 = info2.GetSelectedFormat().Size;
                    if (num2 < num4)
                    {
                        num = -1;
                    }
                    else if (num2 > num4)
                    {
                        num = 1;
                    }
                    else
                    {
                        num = 0;
                    }
                }
                catch (Exception)
                {
                    num = 0;
                }
            }
            else if (sortField == MediaFormatHelper.SortType.ByUploadDate)
            {
                try
                {
                    num = userData.UploadDate.CompareTo(info2.UploadDate);
                }
                catch (Exception)
                {
                    num = 0;
                }
            }
            else if (sortField == MediaFormatHelper.SortType.ByDownloadDate)
            {
                try
                {
                    num = userData.DownloadDate.CompareTo(info2.DownloadDate);
                }
                catch (Exception)
                {
                    num = 0;
                }
            }
            else if (sortField == MediaFormatHelper.SortType.ByDuration)
            {
                double num3 = xObj.Duration;
                double num5 = yObj.Duration;
                if (num3 < num5)
                {
                    num = -1;
                }
                else if (num3 > num5)
                {
                    num = 1;
                }
                else
                {
                    num = 0;
                }
            }
            else
            {
                // A sort type that is not recognised leaves every pair equal.
                num = 0;
            }

            // Descending negates the result, so sizes 10 and 20 give -1 ascending and 1
            // descending. Any other order, such as None, returns 0 for all pairs.
            if (this.GetSortOrder() == System.Windows.Forms.SortOrder.Ascending)
            {
                return num;
            }
            if (this.GetSortOrder() == System.Windows.Forms.SortOrder.Descending)
            {
                return -num;
            }
            return 0;
        }

        internal MediaFormatHelper.SortType GetSortType()
        {
            return this.sortType;
        }

        /// <summary>
        /// Takes effect on the next Compare call; changing it during a sort leaves the comparisons
        /// inconsistent.
        /// </summary>
        internal void SetSortType(MediaFormatHelper.SortType value)
        {
            this.sortType = value;
        }

        internal System.Windows.Forms.SortOrder GetSortOrder()
        {
            return this.sortOrder;
        }

        internal void SetSortOrder(System.Windows.Forms.SortOrder value)
        {
            this.sortOrder = value;
        }
    }
}
