/*
 * Handles layout tweaks for the main window's overlay panel and compares two-part version strings.
 * DisplaySettings.Init must run first: it stores the overlay panel's starting font and the
 * starting positions of the preset combo box and paste button. The Adjust methods then centre four
 * controls across the panel's width and, above 96 DPI, shrink the font and nudge those two
 * controls by one pixel from the stored positions. VersionInfo splits a version string at its last
 * '.' into major and minor numbers, and IsNewerThan tells whether another "major-separator-minor"
 * string is higher. The remaining static helpers cast an object argument to a WinForms type and
 * then set one property, hook one event or return one localized string.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.YouTubeResources;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        partial class DisplaySettings : LayoutAdjusterBase
        {
            /// <summary>
            /// Stores the overlay font and the two starting positions so the DPI adjustments can
            /// compute from fixed starting values. Because each later move is computed from these
            /// stored values, calling an adjustment twice puts a control in the same place rather
            /// than moving it again.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Init(Form e = null)
            {
                // Runs the base initialisation before reading any controls through the owner cast.
                base.Init(e);
                baseFont = GetControlFont(((Main)owner).overlayPanel);
                linkLabelOrigin = GetControlLocation(((Main)owner).presetComboBox);
                pictureOrigin = GetControlLocation(((Main)owner).PasteButton);
            }
            /// <summary>
            /// Runs the DPI pass before the centring pass. The centring uses control widths, so it
            /// sees any width change caused by the font being shrunk first.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void Adjust(bool e, bool m)
            {
                AdjustOnDpiChange();
                AdjustOnCultureChange(e);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void AdjustOnCultureChange(bool e)
            {
                // Centres a control across the overlay panel's width with integer division. With a
                // panel 401 wide and a control 120 wide, (401 - 120) / 2 = 140, so one leftover
                // pixel falls on the right side.
                SetControlLeft(((Main)owner).supportLink, (GetControlWidth(((Main)owner).overlayPanel) - GetControlWidth(((Main)owner).supportLink)) / 2);
                SetControlLeft(((Main)owner).DonateLinkLabel, (GetControlWidth(((Main)owner).overlayPanel) - GetControlWidth(((Main)owner).DonateLinkLabel)) / 2);
                // The title and refresh button are centred the same way. If a control is wider
                // than the panel, the left offset comes out negative.
                SetControlLeft(((Main)owner).TitleLabel, (GetControlWidth(((Main)owner).overlayPanel) - GetControlWidth(((Main)owner).TitleLabel)) / 2);
                SetControlLeft(((Main)owner).RefreshIconButton, (GetControlWidth(((Main)owner).overlayPanel) - GetControlWidth(((Main)owner).RefreshIconButton)) / 2);
            }
            /// <summary>
            /// Applies the DPI-dependent font and position changes to the overlay panel and the
            /// preset combo box.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void AdjustOnDpiChange()
            {
                // 96 DPI is the standard Windows 100% scale, so at exactly 96 nothing changes and
                // only higher scaling triggers the tweaks.
                if (((LocalizableForm)owner).dpiX > 96f)
                {
                    // The new size is derived from the stored base font, not from the current
                    // font, so repeated calls do not keep shrinking it. For example, a 9 pt base
                    // font becomes 8.1 pt, keeping the base family and style.
                    SetControlFont(((Main)owner).overlayPanel, new Font((FontFamily)GetFontFamily(baseFont), 0.9f * GetFontSize(baseFont), GetFontStyle(baseFont)));
                    // Puts the combo box one pixel above its stored position, keeping its stored
                    // X.
                    SetControlLocation(((Main)owner).presetComboBox, new Point(linkLabelOrigin.X, linkLabelOrigin.Y - 1));
                }
                // Writes the panel's current text back to it. This runs at every DPI, outside the
                // 96 DPI check.
                SetControlText(((Main)owner).overlayPanel, GetControlText(((Main)owner).overlayPanel));
            }
            /// <summary>
            /// Takes a program identifier string and, above 96 DPI, nudges controls only for the
            /// two program IDs tested below. It does not change the font.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override void AdjustOnDpiChange(string e)
            {
                if (((LocalizableForm)owner).dpiX > 96f)
                {
                    // GetProgramID is called up to twice with the same argument, once for each ID
                    // it is compared against.
                    if (Programs.GetProgramID(e) == Programs.ID.FreeYouTubeToMP3ConverterClassic || Programs.GetProgramID(e) == Programs.ID.FreeYouTubeToDVDConverter)
                    {
                        // The combo box moves up one pixel and the paste button moves down one
                        // pixel, both measured from the positions stored in Init.
                        SetControlLocation(((Main)owner).presetComboBox, new Point(linkLabelOrigin.X, linkLabelOrigin.Y - 1));
                        SetControlLocation(((Main)owner).PasteButton, new Point(pictureOrigin.X, pictureOrigin.Y + 1));
                    }
                }
            }
            /// <summary>
            /// owner is cast to both Main and LocalizableForm in the methods above, so it must be
            /// an instance of both types or the casts throw. baseFont holds the font read in Init
            /// and is only read through the font helpers.
            /// </summary>
            object owner, baseFont;
            Point linkLabelOrigin, pictureOrigin;
        }
        internal partial class VersionInfo
        {
            /// <summary>
            /// Parses a version string into major and minor numbers, split at the last '.'. Each
            /// early return or failed parse leaves the value at its default of 0.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public VersionInfo(string e)
            {
                // The bootstrapper and instance setup run before any parsing, so they run even
                // when the string has no '.'.
                TriggerCleanup();
                InitializeInstance(this);
                // Using the last '.' means, for "1.2.3", the minor part is "3" and the major part
                // starts from "1.2".
                int m = FindLastIndex(e, '.');
                // With no '.', both numbers stay 0. A null argument throws in FindLastIndex before
                // reaching this check.
                if (m == -1)
                {
                    return;
                }
                // Takes everything before the last '.' and removes every occurrence of a resource
                // string from it. What is left must parse as an integer.
                string o = (string)ReplaceText(SubstringRange(e, 0, m), StringTable.StringResources2.GetString(0x9A66), "");
                // An empty major part, as in ".5", returns at once, so the minor part is never
                // parsed and stays 0.
                if (IsEmptyString(o))
                {
                    return;
                }
                // A major part that does not parse, such as "1.2" when it still contains a dot,
                // becomes 0 instead of throwing.
                if (!int.TryParse(o, out major))
                {
                    major = 0;
                }
                // The minor part is everything after the last '.'. An empty tail, as in "3.",
                // fails TryParse and gives minor 0.
                o = (string)SubstringFrom(e, m + 1);
                if (!int.TryParse(o, out minor))
                {
                    minor = 0;
                }
            }
            /// <summary>
            /// Reports whether a "major-separator-minor" string is higher than the stored version.
            /// It uses resource-string separators rather than the '.' that the constructor splits
            /// on.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool IsNewerThan(string e)
            {
                // The first occurrence of the separator string divides the two numbers. If it is
                // not found, the result is false.
                int m = FindIndex(e, StringTable.StringResources2.GetString(0x9A6C));
                if (m == -1)
                {
                    return false;
                }
                // A match of the second resource string anywhere after the separator makes the
                // input count as not newer.
                if (FindIndexFrom(e, StringTable.StringResources2.GetString(0x9A72), m + 1) != -1)
                {
                    return false;
                }
                // A separator that starts at the final character leaves nothing to parse as the
                // minor part, so the result is false.
                if (m == GetLength(e) - 1)
                {
                    return false;
                }
                // ParseInt uses int.Parse, so an empty or non-numeric side throws FormatException
                // instead of returning false. A separator at index 0 gives an empty major part and
                // throws here.
                string o = (string)SubstringRange(e, 0, m);
                string u = (string)SubstringFrom(e, m + 1);
                return IsGreaterThan(ParseInt(o), ParseInt(u));
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool IsGreaterThan(int e, int m)
            {
                if (e > major)
                {
                    return true;
                }
                else if (e == major && m > minor)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            /// <summary>
            /// Calls the application bootstrapper's initialisation. The constructor calls this
            /// before anything else.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static void TriggerCleanup()
            {
                AppBootstrapper.Bootstrapper.Initialize();
            }
            /// <summary>
            /// Returns -1 when the character is absent. The constructor relies on that value to
            /// detect a string without a '.'.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int FindLastIndex(object e, char m)
            {
                return ((string)e).LastIndexOf(m);
            }
            /// <summary>
            /// The arguments are a start index and a length, not an end index. Out-of-range values
            /// throw ArgumentOutOfRangeException.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object SubstringRange(object e, int m, int o)
            {
                return ((string)e).Substring(m, o);
            }
            /// <summary>
            /// String.Replace throws when the text to find is null or empty, so the resource string
            /// must not be empty.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object ReplaceText(object e, object m, object o)
            {
                return ((string)e).Replace((string)m, (string)o);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static bool IsEmptyString(object e)
            {
                return string.IsNullOrEmpty((string)e);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static object SubstringFrom(object e, int m)
            {
                return ((string)e).Substring(m);
            }
            /// <summary>
            /// Ordinal details aside, IndexOf with a string argument uses culture-sensitive
            /// comparison, unlike the char overload used in FindLastIndex.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int FindIndex(object e, object m)
            {
                return ((string)e).IndexOf((string)m);
            }
            /// <summary>
            /// Searches from index o onward, so any matches before that index are ignored.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int FindIndexFrom(object e, object m, int o)
            {
                return ((string)e).IndexOf((string)m, o);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int GetLength(object e)
            {
                return ((string)e).Length;
            }
            /// <summary>
            /// Unlike the TryParse calls in the constructor, this throws on bad input, so callers
            /// must accept an exception.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal static int ParseInt(object e)
            {
                return int.Parse((string)e);
            }
            /// <summary>
            /// Both values default to 0 and are only written by the constructor, so a VersionInfo
            /// never changes after construction.
            /// </summary>
            int major, minor;
        }
        /// <summary>
        /// Each static helper below casts its object argument to the stated WinForms type and
        /// throws InvalidCastException if the object is a different type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetComboBoxDropDownStyle(object e, ComboBoxStyle m)
        {
            ((ComboBox)e).DropDownStyle = m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetListFormattingEnabled(object e, bool m)
        {
            ((ListControl)e).FormattingEnabled = m;
        }
        /// <summary>
        /// Adds a handler with +=, so calling this twice with the same delegate makes the handler
        /// run twice per event.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddComboBoxDrawItem(object e, object m)
        {
            ((ComboBox)e).DrawItem += (DrawItemEventHandler)m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddComboBoxMeasureItem(object e, object m)
        {
            ((ComboBox)e).MeasureItem += (MeasureItemEventHandler)m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddComboBoxSelectedIndexChanged(object e, object m)
        {
            ((ComboBox)e).SelectedIndexChanged += (EventHandler)m;
        }
        /// <summary>
        /// Returns the current system colour for window backgrounds, which follows the user's
        /// theme.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Color GetWindowColor()
        {
            return SystemColors.Window;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetControlContextMenuStrip(object e, object m)
        {
            ((Control)e).ContextMenuStrip = (ContextMenuStrip)m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetControlTabStop(object e, bool m)
        {
            ((Control)e).TabStop = m;
        }
        /// <summary>
        /// Like the other Add helpers, this only subscribes the handler. Nothing here removes it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddControlMouseMove(object e, object m)
        {
            ((Control)e).MouseMove += (MouseEventHandler)m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetNotifyIconContextMenuStrip(object e, object m)
        {
            ((NotifyIcon)e).ContextMenuStrip = (ContextMenuStrip)m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddNotifyIconMouseClick(object e, object m)
        {
            ((NotifyIcon)e).MouseClick += (MouseEventHandler)m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetPictureBoxTabStop(object e, bool m)
        {
            ((PictureBox)e).TabStop = m;
        }
        /// <summary>
        /// AutoScaleMode controls how the container rescales its child controls when the font or
        /// DPI differs from design time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetContainerAutoScaleMode(object e, AutoScaleMode m)
        {
            ((ContainerControl)e).AutoScaleMode = m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetControlControls(object e)
        {
            return ((Control)e).Controls;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetControlName(object e, object m)
        {
            ((Control)e).Name = (string)m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddFormActivated(object e, object m)
        {
            ((Form)e).Activated += (EventHandler)m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddFormLoad(object e, object m)
        {
            ((Form)e).Load += (EventHandler)m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddFormShown(object e, object m)
        {
            ((Form)e).Shown += (EventHandler)m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddControlLocationChanged(object e, object m)
        {
            ((Control)e).LocationChanged += (EventHandler)m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddControlHelpRequested(object e, object m)
        {
            ((Control)e).HelpRequested += (HelpEventHandler)m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddControlResize(object e, object m)
        {
            ((Control)e).Resize += (EventHandler)m;
        }
        /// <summary>
        /// When the flag is true, ResumeLayout also runs any layout requests that were held back
        /// while layout was suspended.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ResumeControlLayout(object e, bool m)
        {
            ((Control)e).ResumeLayout(m);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void PerformControlLayout(object e)
        {
            ((Control)e).PerformLayout();
        }
        /// <summary>
        /// Ends a BeginInit/EndInit batch on a component that implements ISupportInitialize. A
        /// non-implementing object throws on the cast.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void EndInitSupport(object e)
        {
            ((ISupportInitialize)e).EndInit();
        }
        /// <summary>
        /// Does the same as ResumeControlLayout. It calls the same method with the same flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ResumeControlLayoutWithFlag(object e, bool m)
        {
            ((Control)e).ResumeLayout(m);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void PerformControlLayoutNow(object e)
        {
            ((Control)e).PerformLayout();
        }
        /// <summary>
        /// Each string getter returns the current value of a property on Strings and does no
        /// formatting or caching of its own.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetInternetConnectionErrorText()
        {
            return Strings.InternetConnectionError;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetNetworkConnectionRefusedText()
        {
            return Strings.NetworkConnectionRefused;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetControlTabIndex(object e, int m)
        {
            ((Control)e).TabIndex = m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDescriptionText()
        {
            return Strings.Description;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetResolutionText()
        {
            return Strings.Resolution;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTryYTDownloaderLiteText()
        {
            return Strings.TryYTDownloaderLite;
        }
        /// <summary>
        /// LinkArea sets which run of the label's text, given as a start index and a length, is
        /// drawn and clicked as a link.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetLinkLabelLinkArea(object e, LinkArea m)
        {
            ((LinkLabel)e).LinkArea = m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetToDownloadSingleLinkText()
        {
            return Strings.ToDownloadSingleLink;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetLinkLabelUseCompatibleTextRendering(object e, bool m)
        {
            ((LinkLabel)e).UseCompatibleTextRendering = m;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetMakeSureYouCanSuccessfullyText()
        {
            return Strings.MakeSureYouCanSuccessfully;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAccessVideoWithBrowserText()
        {
            return Strings.AccessVideoWithBrowser;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetLinkLabelLinks(object e)
        {
            return ((LinkLabel)e).Links;
        }
        /// <summary>
        /// LinkCollection.Add takes a start index, a length and the link data, and returns the new
        /// LinkLabel.Link. Adding a range that overlaps an existing link throws
        /// InvalidOperationException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object AddLinkLabelLink(object e, int m, int o, object u)
        {
            return ((LinkLabel.LinkCollection)e).Add(m, o, u);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetTemporarilyDisableSoftwareText()
        {
            return Strings.TemporarilyDisableSoftware;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetIfNetworkBehindProxyText()
        {
            return Strings.IfNetworkBehindProxy;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetConfigureOurSoftwareText()
        {
            return Strings.ConfigureOurSoftware;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetToUseProxyText()
        {
            return Strings.ToUseProxy;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetContactSupportTeamText()
        {
            return Strings.ContactSupportTeam;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDescribeProblemText()
        {
            return Strings.DescribeProblem;
        }
        /// <summary>
        /// Returns the text of the last message in the list of network-help strings above.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetContactInternetProviderText()
        {
            return Strings.ContactInternetProvider;
        }
    }
}
