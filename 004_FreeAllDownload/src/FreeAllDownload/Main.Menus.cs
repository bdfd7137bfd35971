/*
 * Prepares the main window for use: it sets sizing values, adds a hidden startup panel, joins the
 * clipboard viewer chain, and assigns icons to buttons and menu items. ConfigureLayout runs these
 * steps in a fixed order and ends by building the menus and enabling the preset combo.
 * OnStartupClosed handles the startup panel's onClose event, swapping it for the overlay panel and
 * laying out again. PopulateProgramsMenu reads a delimited program list from propman and adds a
 * Tools entry for each recognised program whose app path exists; the entry stores that path in Tag
 * for OnProgramMenuItemClick to launch. LoadPresetList refills the preset combo box and restores a
 * selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.YouTubeResources;
using FreeAllDownload.Properties;

namespace FreeAllDownload
{
    public partial class Main : BrareniaMain
    {
        void ConfigureLayout()
        {
            if ( Log.IsDebugEnabled )
               Log.Debug( "Init" );

            MaximizedModeMaxWidth = (int)CurrentProgressState.Get( 1 );

            var desk = GetScreenBounds( GetPrimaryScreen() );
            // The form is centred horizontally on the primary screen, whichever screen the form is
            // on: a 1920-wide screen and an 800-wide form give a left of 960 - 400 = 560.
            MaximizedModeLeft = ( desk.Width / 2 ) - ( Width / 2 );

            // The height is captured here, before LayoutControls2 and LayoutControls run below.
            DefaultHeight = Height;

            // The startup control is parented to itemView and hidden at once, with OnStartupClosed
            // subscribed to its onClose before anything can show it.
            startupControl = new StartupControl( StartupControl.ViewMode.OnlyPremium );
            SetControlParent( startupControl, itemView );
            startupControl.onClose += new VoidDelegate( OnStartupClosed );
            SetControlVisible( startupControl, false );

            LayoutControls2();

            SetControlText( this, controller.PropMan[App_Title_PN] );

            SetLabelTabStop( supportLink, false );
            SetLabelTabStop( ProductLinkLabel, false );
            SetLabelTabStop( TitleLabel, false );

            itemView.SetLogger( Logger.GetLogger( typeof( Dl2View ).ToString() ) );

            // SetClipboardViewer adds this window to the clipboard viewer chain and returns the
            // handle of the next viewer in the chain, which is kept in WindowHandle.
            WindowHandle = IntToHandle( WinApi.SetClipboardViewer( HandleToInt( Handle ) ) );

            PauseIconButton.ImageNorm = Resources.primary_options_full;
            StopIconButton.ImageNorm = Resources.primary_help_full;
            PlayIconButton.ImageNorm = Resources.STDB_SizeFilter_full;
            RefreshIconButton.ImageNorm = Resources.feedback_primary;

            SetPictureBoxImage( BannerPictureBox, Resources.ic_account_box_white_24dp );

            // Only these three app IDs lose the popular menu item; every other ID keeps it.
            switch ( appId )
            {
            case AlnoZa.Utils.Programs.ID.FreeNicoVideoDownload:
            case AlnoZa.Utils.Programs.ID.FreeDailymotionDownload:
            case AlnoZa.Utils.Programs.ID.FreeInstagramDownload:
            {
                RemoveToolStripItem( GetToolStripItems( MainMenuStrip ), popularMenuItem );
                break;
            }
            }

            // The preset menu is rebuilt before the programs menu adds its entries under
            // ToolsMenuItem.
            RebuildPresetMenu();
            PopulateProgramsMenu();
            ApplyMenuTexts();
            LayoutControls();
            SetPresetComboEnabled( true );

            if ( Log.IsDebugEnabled )
               Log.Debug( "Init done" );
        }

        void OnStartupClosed()
        {
            SetControlVisible( startupControl, false );

            SetControlVisible( overlayPanel, true );

            UpdateHeaderLabelText();

            LayoutControls2();
        }

        void ApplyMenuTexts()
        {
            SetToolStripItemImage( ExitMenuItem, Resources.menu_file_exit);
            SetToolStripItemImage( OpenLinkFileMenuItem, Resources.menu_dnd_open);
            SetToolStripItemImage( PasteLinksMenuItem, Resources.menu_add_fragments);

            SetToolStripItemImage( SettingsMenuItem, Resources.menu_settings);

            SetToolStripItemImage( ViewLogMenuItem, Resources.menu_view_log);
            SetToolStripItemImage( ReportProblemMenuItem, ResolveObject( "Resources.menu_report_bug" ) );

            SetToolStripItemImage( AboutMenuItem, Resources.menu_about );

            SetToolStripItemImage( CheckForUpdatesMenuItem, Resources.menu_update );
            SetToolStripItemImage( TroubleshooterMenuItem, Resources.ic_settings_backup_restore_white_24dp );
            SetToolStripItemImage( Link14MenuItem, Resources.mnu_theme );

            SetToolStripItemImage( ForumMenuItem, Resources.menu_feedback );
            SetToolStripItemImage( Link15MenuItem, Resources.menu_recommend );
            SetToolStripItemImage( CompanyWebsiteMenuItem, ResolveObject( "Resources.menu_free_software_efficiency" ) );

            SetToolStripItemImage( Link01MenuItem, Resources.menu_vpn_from_tracking);
            SetToolStripItemImage( Link02MenuItem, Resources.menu_vpn_for_torrent);
            SetToolStripItemImage( Link03MenuItem, ResolveObject( "Resources.menu_yt_is premium" ) );
            SetToolStripItemImage( Link04MenuItem, Resources.menu_check_branding);

            SetToolStripItemImage( Link05MenuItem, Resources.menu_software_subscriptions );

            SetToolStripItemImage( Link06MenuItem, Resources.menu_made_for_windows);
            SetToolStripItemImage( Link07MenuItem, Resources.menu_client_area);
            SetToolStripItemImage( Link08MenuItem, Resources.menu_google_play);
            SetToolStripItemImage( Link09MenuItem, Resources.menu_app_store);
            SetToolStripItemImage( FacebookMenuItem, ResolveObject( "Resources.menu_facebook" ) );
            SetToolStripItemImage( Link10MenuItem, Resources.menu_instagram);
            SetToolStripItemImage( TwitterMenuItem, Resources.menu_twitter);
            SetToolStripItemImage( Link11MenuItem, Resources.menu_vkontakte);

            SetToolStripItemImage( Link12MenuItem, Resources.menu_youtube_failure );

            SetToolStripItemImage( Link13MenuItem, Resources.menu_video2brain);
         }

        void PopulateProgramsMenu()
        {
            var key = "_Copy" + PropertyNames.MoreYTPrograms.ToString();

            // Without this key the Tools menu is left as the designer built it.
            if ( !propman.ContainsKey( key ) ) return;

            var fe = propman[key];

            // Empty segments from doubled or trailing delimiters are dropped, so they never reach
            // the ID lookup.
            IList<string> programs = fe.Split( Defs.ValueDelimiter.ToCharArray(), StringSplitOptions.RemoveEmptyEntries );

            foreach( var w in programs )
            {
               var programId = AlnoZa.Utils.Programs.GetProgramID( w );
               if (programId == AlnoZa.Utils.Programs.ID.Unknown )
                  continue;

               if ( !FileExists( AlnoZa.Utils.Programs.GetAppPath( w ) ) )
                  continue;

               // A separator is added only for an entry equal to the list's first entry. If that
               // first entry is skipped as unknown or not installed, no separator appears before
               // the later items.
               if ( programs.IndexOf( w ) == 0 )
                  ToolsMenuItem.DropDownItems.Add( new ToolStripSeparator() );

               var ji = new ToolStripMenuItem( AlnoZa.Utils.Programs.GetHumanName( w ) );

               // The click handler reads the executable path back from Tag.
               ji.Tag = AlnoZa.Utils.Programs.GetAppPath( w );
               ji.Click += OnProgramMenuItemClick;

               ToolsMenuItem.DropDownItems.Add( ji );
            }
        }

        void OnProgramMenuItemClick(object sender, EventArgs e)
        {
            var item = sender as ToolStripMenuItem;

            if ( item == null ) return;

            // The path is checked again at click time because the program may have been removed
            // after the menu was built. If it is missing, the click does nothing.
            if ( FileExists( item.Tag as string ) )
            {
               StartProcessByPath( item.Tag as string );
            }
        }

        void LoadPresetList()
        {
            // The selection is read before Clear, which resets SelectedIndex to -1.
            int lastUsedPreset = presetComboBox.SelectedIndex;

            presetComboBox.Items.Clear();
            // The three fixed entries carry no Preset object and differ only in their text, so the
            // selected index alone tells them apart.
            presetComboBox.Items.Add( new ComboBoxItem<Preset>( null, (string)GetDetectAllText() ) );
            presetComboBox.Items.Add( new ComboBoxItem<Preset>( null, (string)GetDetectOnlyPicturesText() ) );
            presetComboBox.Items.Add( new ComboBoxItem<Preset>( null, (string)GetDetectOnlyVideosText() ) );

            if ( lastUsedPreset == -1 )
            {
               // This applies on the first load, when nothing was selected yet. The stored
               // LastPresetIndex is used, and the fallback is SelectedIndex, which is -1 after
               // Clear.
               lastUsedPreset = GetProvider().get<int>( Defs.PN.LastPresetIndex.ToString(), presetComboBox.SelectedIndex );
            }

            if ( presetComboBox.Items.Count > 0 )
            {
               // A missing or too-large index falls back to the first entry. For example, a stored
               // 5 with three items becomes 0.
               if ( lastUsedPreset == -1
                  || lastUsedPreset > presetComboBox.Items.Count - 1 )
               {
                  lastUsedPreset = 0;
               }
            }
            else
            {
               lastUsedPreset = -1;
            }

            presetComboBox.SelectedIndex = lastUsedPreset;
         }

   }
}
