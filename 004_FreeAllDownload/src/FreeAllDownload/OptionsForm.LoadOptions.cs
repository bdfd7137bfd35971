/*
 * Sets up the form's GPU-acceleration controls from values read through the settings provider.
 * LoadOptions reads the activation flag, transcoder type, transcoder availability and a forbid
 * flag, and uses them to decide whether acceleration can be offered. It then calls UpdateGpuStatus
 * to set the vendor image and checkbox label, and IsAcceleratedCheckedChange to set the activation
 * image. Both images are bitmaps loaded from manifest resources in CommonData's assembly, with
 * names joined from string-table entries.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.VideoFileToIPOD_EXTERN;

namespace FreeAllDownload
{
	public partial class OptionsForm : OptionsFormBase
	{
		private void LoadOptions()
		{
			// Only when activated do both up-down controls get the higher maximum; otherwise their
			// maximum is left unchanged.
			if (this.provider.get<bool>(Defs.PN.IsActivated.ToString(), false))
			{
				this.OutlineSizeUpDown.Maximum = Convert.ToDecimal(Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION);
				this.ShadowSizeUpDown.Maximum = Convert.ToDecimal(Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION);
			}

			EGpuTranscoder eGpuTranscoder = (EGpuTranscoder)this.provider.get<int>(Defs.PN.TranscoderAvailableType.ToString(), 0);
			// An unset availability reads as -1 and an unset type as 0.
			SystemHelper.ETranscoderAvailability eTranscoderAvailability = (SystemHelper.ETranscoderAvailability)this.provider.get<int>(Defs.PN.TranscoderAvailability.ToString(), -1);
			bool forbidAccelerate = this.provider.get<bool>(Defs.PN.ForbidAccelerateEncodingOption.ToString(), false);

			// Acceleration is offered only if it is not forbidden, the transcoder is Available,
			// and the type is not kGpu_None.
			bool num;
			if (forbidAccelerate)
				num = false;
			else if (eTranscoderAvailability != SystemHelper.ETranscoderAvailability.Available)
				num = false;
			else
				num = eGpuTranscoder != EGpuTranscoder.kGpu_None;

			// The stored AccelerateEncoding choice shows as checked only when acceleration is
			// offered; when it is not, the checkbox is disabled and the link is shown.
			this.accelerateEncodingCheck.Checked = num && this.provider.get<bool>(Defs.PN.AccelerateEncoding.ToString());
			this.accelerateEncodingCheck.Enabled = num;
			this.forbidOptionLink.Visible = !num;

			this.UpdateGpuStatus();
			this.IsAcceleratedCheckedChange(true);
		}

		private void UpdateGpuStatus()
		{
			SystemHelper.ETranscoderAvailability eTranscoderAvailability = (SystemHelper.ETranscoderAvailability)this.provider.get<int>(Defs.PN.TranscoderAvailability.ToString(), -1);
			EGpuTranscoder gpuTranscoder = (EGpuTranscoder)this.provider.get<int>(Defs.PN.TranscoderAvailableType.ToString(), 0);

			// This base resource name gets a vendor part for CUDA or ATI; any other type sets it
			// to null, which hides the picture.
			string vendor_ = StringTable.StringResources2.N1mX7xnWqy(45386);
			if (gpuTranscoder == EGpuTranscoder.kGpu_CUDA)
			{
				vendor_ = vendor_ + StringTable.StringResources2.N1mX7xnWqy(45456);
			}
			else if (gpuTranscoder == EGpuTranscoder.kGpu_ATI)
			{
				vendor_ = vendor_ + StringTable.StringResources2.N1mX7xnWqy(45480);
			}
			else
			{
				vendor_ = null;
			}

			this.gpuStatusPicture.SizeMode = PictureBoxSizeMode.AutoSize;
			if (string.IsNullOrEmpty(vendor_))
			{
				this.gpuStatusPicture.Visible = false;
			}
			else
			{
				// When the transcoder is not Available, an extra segment is added before the
				// ending, so a different image resource is loaded.
				this.gpuStatusPicture.Image = new Bitmap(typeof(CommonData).Assembly.GetManifestResourceStream(vendor_ + ((eTranscoderAvailability == SystemHelper.ETranscoderAvailability.Available) ? string.Empty : StringTable.StringResources2.N1mX7xnWqy(45498)) + StringTable.StringResources2.N1mX7xnWqy(45512)));
			}

			if (gpuTranscoder == EGpuTranscoder.kGpu_ATI)
			{
				this.accelerateEncodingCheck.Text = Strings.GetString("OptionsForm_AccelerateCheckBox.Text") + StringTable.StringResources2.N1mX7xnWqy(45524);
			}
			else if (gpuTranscoder == EGpuTranscoder.kGpu_CUDA)
			{
				this.accelerateEncodingCheck.Text = Strings.GetString("OptionsForm_AccelerateCheckBox.Text") + StringTable.StringResources2.N1mX7xnWqy(45534);
			}
			else
			{
				// Types other than ATI and CUDA get a different suffix, and one substring of the
				// joined label is then replaced.
				this.accelerateEncodingCheck.Text = (Strings.GetString("OptionsForm_AccelerateCheckBox.Text") + StringTable.StringResources2.N1mX7xnWqy(45550)).Replace(StringTable.StringResources2.N1mX7xnWqy(45560), StringTable.StringResources2.N1mX7xnWqy(45568));
			}
		}

		private void IsAcceleratedCheckedChange(bool _isChecked)
		{
			this.activationPicture.SizeMode = PictureBoxSizeMode.AutoSize;
			// An extra name segment is added only when _isChecked is false; LoadOptions always
			// passes true.
			this.activationPicture.Image = new Bitmap(typeof(CommonData).Assembly.GetManifestResourceStream(StringTable.StringResources2.N1mX7xnWqy(45574) + ((_isChecked) ? string.Empty : StringTable.StringResources2.N1mX7xnWqy(45686)) + StringTable.StringResources2.N1mX7xnWqy(45700)));
		}
	}
}
