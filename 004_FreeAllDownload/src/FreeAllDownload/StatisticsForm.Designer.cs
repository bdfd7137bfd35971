using System;
using System.Windows.Forms;
namespace FreeAllDownload
{
	partial class StatisticsForm
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label label_type_label;
		private System.Windows.Forms.Label label_files;
		private System.Windows.Forms.Label label_subtitle_files;
		private System.Windows.Forms.Label label_video_files;
		private System.Windows.Forms.Label label_info_files;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Label label_files_label;
		private System.Windows.Forms.Label label_total;
		private System.Windows.Forms.Label label_video;
		private System.Windows.Forms.Label label_subtitles;
		private System.Windows.Forms.Label label_info;
		private System.Windows.Forms.Label label_size_label;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatisticsForm));
			this.label_type_label = new System.Windows.Forms.Label();
			this.label_files = new System.Windows.Forms.Label();
			this.label_subtitle_files = new System.Windows.Forms.Label();
			this.label_video_files = new System.Windows.Forms.Label();
			this.label_info_files = new System.Windows.Forms.Label();
			this.buttonOk = new System.Windows.Forms.Button();
			this.label_files_label = new System.Windows.Forms.Label();
			this.label_total = new System.Windows.Forms.Label();
			this.label_video = new System.Windows.Forms.Label();
			this.label_subtitles = new System.Windows.Forms.Label();
			this.label_info = new System.Windows.Forms.Label();
			this.label_size_label = new System.Windows.Forms.Label();
			this.SuspendLayout();

			resources.ApplyResources(this.label_type_label, "label_type_label");
			this.label_type_label.Name = "label_type_label";
			resources.ApplyResources(this.label_files, "label_files");
			this.label_files.Name = "label_files";
			resources.ApplyResources(this.label_subtitle_files, "label_subtitle_files");
			this.label_subtitle_files.Name = "label_subtitle_files";
			resources.ApplyResources(this.label_video_files, "label_video_files");
			this.label_video_files.Name = "label_video_files";
			resources.ApplyResources(this.label_info_files, "label_info_files");
			this.label_info_files.Name = "label_info_files";
			resources.ApplyResources(this.buttonOk, "buttonOk");
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.label_files_label, "label_files_label");
			this.label_files_label.Name = "label_files_label";
			resources.ApplyResources(this.label_total, "label_total");
			this.label_total.Name = "label_total";
			resources.ApplyResources(this.label_video, "label_video");
			this.label_video.Name = "label_video";
			resources.ApplyResources(this.label_subtitles, "label_subtitles");
			this.label_subtitles.Name = "label_subtitles";
			resources.ApplyResources(this.label_info, "label_info");
			this.label_info.Name = "label_info";
			resources.ApplyResources(this.label_size_label, "label_size_label");
			this.label_size_label.BackColor = System.Drawing.SystemColors.ControlDark;
			this.label_size_label.Name = "label_size_label";

			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.CancelButton = this.buttonOk;
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.label_size_label);
			this.Controls.Add(this.label_info);
			this.Controls.Add(this.label_subtitles);
			this.Controls.Add(this.label_video);
			this.Controls.Add(this.label_total);
			this.Controls.Add(this.label_files_label);
			this.Controls.Add(this.label_info_files);
			this.Controls.Add(this.label_video_files);
			this.Controls.Add(this.label_subtitle_files);
			this.Controls.Add(this.label_files);
			this.Controls.Add(this.label_type_label);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StatisticsForm";
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.OnShown);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
