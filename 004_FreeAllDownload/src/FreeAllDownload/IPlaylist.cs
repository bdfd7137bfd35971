using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.Presets;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    /// <summary>
    /// The playlist window as Main uses it: shows a playlist item's videos for checking, and
    /// tells which of them are selected.
    /// </summary>
    public interface IPlaylist
    {
        DialogResult ShowDialog(DliItem item, string strOutputFolder, IList<Preset> presets, Preset convPreset = null);

        void DisableControls(ulong taskId);

        IList<DliItem> GetSelectedVideoItems();
    }
}
