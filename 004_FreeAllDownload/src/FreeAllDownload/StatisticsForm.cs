/*
 * Shows a modal dialog with four counts read from a DownloadStatistics object, optionally centred
 * on the window passed to the constructor. ShowForm fills the labels, then blocks in ShowDialog;
 * centring runs in the Load handler, so CenterToParentForm must be set before ShowForm.
 */
using System;
using System.Windows.Forms;

namespace FreeAllDownload
{
    public partial class StatisticsForm : AlnoZa.AppFx.LocalizableForm
    {
		const int fileSizeGap = 5;
		Form  parentForm = null;
		bool  centerToParentForm = false;

		public StatisticsForm(Form parent)
		{
			InitializeComponent();
			parentForm = parent;
		}

		public bool CenterToParentForm 
		{
			get { return centerToParentForm; }
			set { centerToParentForm = value; }
		}

		private void OnShown(object sender, EventArgs e)
		{
			// Centres only when a parent was given and the flag is set.
			if (( parentForm != null ) && centerToParentForm ) {
				AlnoZa.Utils.WindowUtils.CenterToParent(this, parentForm);
			}
		}

		private void UpdateStatistics(DownloadStatistics st)
		{
			label_total.Text = st.GetDownloadingVideosCount().ToString();
			label_video.Text = st.GetDownloadingPlaylistsCount().ToString();
			label_subtitles.Text = st.GetHistoryVideosCount().ToString();
			label_info.Text = st.GetHistoryPlaylistsCount().ToString();
		}


		public DialogResult ShowForm(DownloadStatistics st)
		{
			// Labels are filled first because ShowDialog blocks until the dialog closes.
			UpdateStatistics(st);
			return this.ShowDialog();
		}

		private void UpdateDailyItem()
		{
			const int itemHorizontalGap = 5;
			// Each value sits five pixels right of its caption, e.g. caption Left 10, Width 60
			// gives 75.
			label_total.Left = label_files.Left + label_files.Width + itemHorizontalGap;
			label_video.Left = label_video_files.Left + label_video_files.Width + itemHorizontalGap;
			label_subtitles.Left = label_subtitle_files.Left + label_subtitle_files.Width + itemHorizontalGap;
			label_info.Left = label_info_files.Left + label_info_files.Width + itemHorizontalGap;
		}
    }
}
