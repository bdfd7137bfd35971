/*
 * Defines the enumerations and delegate types used by the options dialog, plus a set of small
 * static helpers that take controls as plain objects, cast them to the concrete Windows Forms type
 * and then set a property, attach a handler or finish layout. Every helper is marked NoInlining,
 * so each one stays a separate call rather than being folded into its caller. The nested
 * DpiLayoutAdjuster records the dialog's control sizes and positions once in Init. It later
 * rebuilds them, with fixed pixel offsets, whenever the form reports a horizontal DPI above 96.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AlnoZa.DialogForms;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;
using AlnoZa.Controls;
using Newtonsoft.Json;
using AlnoZa.AppFx;





namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        /// <summary>
        /// Private, so only code inside OptionsForm can name these two sites.
        /// </summary>
        private enum VideoSite
        {
            NicoVideo,
            DailyMotion
        }

        /// <summary>
        /// Values are numbered from 0 in the order listed, so Numbering is 0 and ResolutionStandard
        /// is 5.
        /// </summary>
        public enum NamePart
        {
            Numbering,
            Title,
            DownloadDate,
            UploadDate,
            Author,
            ResolutionStandard
        }

        /// <summary>
        /// Eight tab kinds, numbered 0 (Premium) through 7 (Accounts) in declaration order.
        /// </summary>
        public enum TabType
        {
            Premium,
            General,
            Output,
            Filename,
            Tags,
            Advanced,
            Proxy,
            Accounts
        }

        /// <summary>
        /// Private callback shape that receives an activation result and returns nothing.
        /// </summary>
        private delegate void ActivationResultHandler(AlnoZa.SubscriptionMgr2.ActivationResult res);

        /// <summary>
        /// Public delegate type for a call that takes activation data and returns its
        /// ActivationResult synchronously.
        /// </summary>
        public delegate AlnoZa.SubscriptionMgr2.ActivationResult PerformRegistrationDelegate(AlnoZa.SubscriptionMgr2.ActivationData data);

        public enum LinkType
        {
            BuySubscription,
            InstallToolbar
        }

        /// <summary>
        /// Each helper below casts its object argument without checking it. A wrong type throws
        /// InvalidCastException, and a null argument fails when the member is accessed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureBoxTabStop(object control, bool value)
        {
            ((PictureBox)control).TabStop = value;
        }

        /// <summary>
        /// Uses +=, so calling this twice with the same handler makes it run twice per change.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddNumericUpDownValueChanged(object control, object handler)
        {
            ((NumericUpDown)control).ValueChanged += (EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTabControlHotTrack(object control, bool value)
        {
            ((TabControl)control).HotTrack = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTabControlSelectedIndex(object control, int value)
        {
            ((TabControl)control).SelectedIndex = value;
        }

        /// <summary>
        /// The button argument must implement IButtonControl, or the cast throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormAcceptButton(object form, object button)
        {
            ((Form)form).AcceptButton = (IButtonControl)button;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetContainerAutoScaleMode(object container, AutoScaleMode mode)
        {
            ((ContainerControl)container).AutoScaleMode = mode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormCancelButton(object form, object button)
        {
            ((Form)form).CancelButton = (IButtonControl)button;
        }

        /// <summary>
        /// Returns the live child collection typed as object, so callers must cast it back before
        /// they use it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControlChildren(object control)
        {
            return ((Control)control).Controls;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormKeyPreview(object form, bool value)
        {
            ((Form)form).KeyPreview = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormMinimizeBox(object form, bool value)
        {
            ((Form)form).MinimizeBox = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlName(object control, object name)
        {
            ((Control)control).Name = (string)name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormShowInTaskbar(object form, bool value)
        {
            ((Form)form).ShowInTaskbar = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddFormActivated(object form, object handler)
        {
            ((Form)form).Activated += (EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddFormFormClosing(object form, object handler)
        {
            ((Form)form).FormClosing += (FormClosingEventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddFormLoad(object form, object handler)
        {
            ((Form)form).Load += (EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddFormShown(object form, object handler)
        {
            ((Form)form).Shown += (EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControlKeyUp(object control, object handler)
        {
            ((Control)control).KeyUp += (KeyEventHandler)handler;
        }

        /// <summary>
        /// Pairs with an earlier SuspendLayout on the same control. Passing true also runs any
        /// pending layout right away.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeControlLayout(object control, bool performLayout)
        {
            ((Control)control).ResumeLayout(performLayout);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PerformControlLayout(object control)
        {
            ((Control)control).PerformLayout();
        }

        /// <summary>
        /// Ends a BeginInit batch on a component such as a NumericUpDown or PictureBox, so that its
        /// deferred property changes take effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EndSupportInit(object component)
        {
            ((ISupportInitialize)component).EndInit();
        }

        /// <summary>
        /// Makes the same ResumeLayout call as ResumeControlLayout, kept as a separate entry point.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeControlLayoutDeferred(object control, bool performLayout)
        {
            ((Control)control).ResumeLayout(performLayout);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PerformControlLayoutDeferred(object control)
        {
            ((Control)control).PerformLayout();
        }

        /// <summary>
        /// Base values are captured once and each DPI adjustment is computed from them, so repeated
        /// DPI changes do not stack their offsets.
        /// </summary>
        private class DpiLayoutAdjuster : LayoutAdjusterBase
        {
            /// <summary>
            /// Stored as object and cast to OptionsForm or LocalizableForm at each use. The cast
            /// fails if the owner is a different Form type.
            /// </summary>
            public object OwnerForm;
            /// <summary>
            /// Height of PresetList as captured by Init. The other fields hold the matching base
            /// height, location or maximum size for one control each.
            /// </summary>
            private int fvHeight;
            private int n1HeightBase;
            private int smHeightBase;
            private Point ysLocationBase;
            private Point c9LocationBase;
            private Point xwLocationBase;
            private Size dsMaximumSizeBase;

            /// <summary>
            /// Only stores the owner. No measurements are taken until Init runs.
            /// </summary>
            public DpiLayoutAdjuster(Form ownerForm)
            {
                OwnerForm = ownerForm;
            }

            /// <summary>
            /// Must run after the form's controls have been created and before AdjustOnDpiChange.
            /// Otherwise the base fields stay at zero or default Points and Sizes.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void Init(Form e = null)
            {
                // The base class initialises first, then this override records the base values.
                base.Init(e);
                // The cast throws if OwnerForm is not an OptionsForm.
                OptionsForm form = (OptionsForm)OwnerForm;
                fvHeight = GetControlHeight(form.PresetList);
                n1HeightBase = GetControlHeight(form.TitleLabel);
                smHeightBase = GetControlHeight(form.SubtitleLabel);
                ysLocationBase = GetControlLocation(form.FooterLabel);
                c9LocationBase = GetControlLocation(form.actionButton);
                xwLocationBase = GetControlLocation(form.scheduleSplitButton);
                dsMaximumSizeBase = GetControlMaximumSize(form.fileNameLabel);
            }

            /// <summary>
            /// Applies only when the owner's dpiX is above 96. Every height and position is rebuilt
            /// from the values saved in Init, not from the current ones.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void AdjustOnDpiChange()
            {
                OptionsForm form = (OptionsForm)OwnerForm;
                // At exactly 96 DPI or below, l is false.
                bool l = ((LocalizableForm)OwnerForm).dpiX > 96f;
                SetListViewScrollable(form.PresetList, l);
                // At 96 DPI or below, PresetList loses its scroll bars and the method returns.
                // Offsets set by an earlier high-DPI call are left as they are, not reset to the
                // bases.
                if (!l)
                {
                    return;
                }
                // For example, a PresetList captured at 100 pixels tall becomes 109 at 120 DPI,
                // and again 109 on any later call. TitleLabel and SubtitleLabel get the same fixed
                // 9-pixel increase, whatever the actual DPI.
                SetControlHeight(form.PresetList, fvHeight + 9);
                SetControlHeight(form.TitleLabel, n1HeightBase + 9);
                SetControlHeight(form.SubtitleLabel, smHeightBase + 9);
                SetControlLocation(form.FooterLabel, new Point(ysLocationBase.X, ysLocationBase.Y + 9));
                // Each control is moved down a different amount, always keeping its saved X:
                // FooterLabel by 9 pixels, actionButton by 1 and scheduleSplitButton by 2.
                SetControlLocation(form.actionButton, new Point(c9LocationBase.X, c9LocationBase.Y + 1));
                SetControlLocation(form.scheduleSplitButton, new Point(xwLocationBase.X, xwLocationBase.Y + 2));
                // Only the height limit of fileNameLabel grows, by 4 pixels. A base maximum height
                // of 0 (no limit) becomes a real 4-pixel cap.
                SetControlMaximumSize(form.fileNameLabel, new Size(dsMaximumSizeBase.Width, dsMaximumSizeBase.Height + 4));
            }

            /// <summary>
            /// These getters and setters cast without checks, in the same way as the outer class's
            /// helpers.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetControlHeight(object control)
            {
                return ((Control)control).Height;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Point GetControlLocation(object control)
            {
                return ((Control)control).Location;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static Size GetControlMaximumSize(object control)
            {
                return ((Control)control).MaximumSize;
            }

            /// <summary>
            /// Switches the ListView's scroll bars on or off. AdjustOnDpiChange turns them on only
            /// above 96 DPI.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetListViewScrollable(object listView, bool value)
            {
                ((ListView)listView).Scrollable = value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetControlHeight(object control, int value)
            {
                ((Control)control).Height = value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetControlLocation(object control, Point value)
            {
                ((Control)control).Location = value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void SetControlMaximumSize(object control, Size value)
            {
                ((Control)control).MaximumSize = value;
            }
        }
    }
}
