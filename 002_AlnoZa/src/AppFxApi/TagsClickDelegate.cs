using System.Collections.Generic;
using AlnoZa.Utils;

namespace AlnoZa.AppFxApi
{
    /// <summary>The tags of these items are to be edited.</summary>
    public delegate void TagsClickDelegate(IList<DliItem> items);
}
