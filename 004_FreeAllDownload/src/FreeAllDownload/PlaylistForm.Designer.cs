namespace FreeAllDownload
{
    public partial class PlaylistForm : AlnoZa.AppFx.LocalizableForm, IPlaylist
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlaylistForm));
            itemContextMenu = new System.Windows.Forms.ContextMenuStrip(components);
            menuRemoveItems = new System.Windows.Forms.ToolStripMenuItem();
            menuOpenFolder = new System.Windows.Forms.ToolStripMenuItem();
            deleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            itemMenuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            invertSelectionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            sortAscendingMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            sortMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            exportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            downloadSelectedMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            downloadAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            listMenuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            menuPauseDownload = new System.Windows.Forms.ToolStripMenuItem();
            trayMenuSeparator = new System.Windows.Forms.ToolStripSeparator();
            menuRename = new System.Windows.Forms.ToolStripMenuItem();
            menuOpenUrl = new System.Windows.Forms.ToolStripMenuItem();
            copyLinkMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            copyTitleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            itemMenuSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            openLocationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            itemMenuSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            helpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            helpMenuSeparator = new System.Windows.Forms.ToolStripSeparator();
            listViewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            viewMenuSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            menuRetry = new System.Windows.Forms.ToolStripMenuItem();
            menuCopyTitle = new System.Windows.Forms.ToolStripMenuItem();
            largeIconsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            menuOpenFile = new System.Windows.Forms.ToolStripMenuItem();
            listMenuSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            menuMoveUp = new System.Windows.Forms.ToolStripMenuItem();
            menuMoveDown = new System.Windows.Forms.ToolStripMenuItem();
            viewMenuSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            menuPreview = new System.Windows.Forms.ToolStripMenuItem();
            refreshTimer = new System.Windows.Forms.Timer(components);
            contextMenu = new System.Windows.Forms.ContextMenuStrip(components);
            exportFileDialog = new System.Windows.Forms.SaveFileDialog();
            selectAllCheckBox = new System.Windows.Forms.CheckBox();
            infoLabel = new System.Windows.Forms.Label();
            footerLabel = new System.Windows.Forms.Label();
            closeButton = new System.Windows.Forms.Button();
            playlistView = new AlnoZa.Controls.Dl2View();
            searchBox = new AlnoZa.Controls.SearchTextBox();
            itemListView = new AlnoZa.Controls.SkinListView();
            nameColumn = new System.Windows.Forms.ColumnHeader();
            sizeColumn = new System.Windows.Forms.ColumnHeader();
            dateColumn = new System.Windows.Forms.ColumnHeader();
            statusColumn = new System.Windows.Forms.ColumnHeader();
            itemContextMenu.SuspendLayout();
            SuspendLayout();

            itemContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { menuRemoveItems, menuOpenFolder, deleteMenuItem, itemMenuSeparator1, invertSelectionMenuItem, listMenuSeparator1, menuPauseDownload, trayMenuSeparator, menuRename, menuOpenUrl, copyLinkMenuItem, copyTitleMenuItem, itemMenuSeparator2, openLocationMenuItem, itemMenuSeparator3, helpMenuItem, helpMenuSeparator, listViewMenuItem, viewMenuSeparator2, menuRetry, menuCopyTitle, largeIconsMenuItem, menuOpenFile, listMenuSeparator2, menuMoveUp, menuMoveDown, viewMenuSeparator1, menuPreview });
            itemContextMenu.Name = StringTable.StringResources2.N1mX7xnWqy(40222);
            resources.ApplyResources(itemContextMenu, StringTable.StringResources2.N1mX7xnWqy(40252));
            itemContextMenu.Opening += new System.ComponentModel.CancelEventHandler(OnContextMenuOpening);

            menuRemoveItems.Name = StringTable.StringResources2.N1mX7xnWqy(40282);
            resources.ApplyResources(menuRemoveItems, StringTable.StringResources2.N1mX7xnWqy(40310));
            menuRemoveItems.Click += new System.EventHandler(CopyTitlesToClipboard);

            menuOpenFolder.Name = StringTable.StringResources2.N1mX7xnWqy(40338);
            resources.ApplyResources(menuOpenFolder, StringTable.StringResources2.N1mX7xnWqy(40362));
            menuOpenFolder.Click += new System.EventHandler(CopyUrlsToClipboard);

            deleteMenuItem.Name = StringTable.StringResources2.N1mX7xnWqy(40386);
            resources.ApplyResources(deleteMenuItem, StringTable.StringResources2.N1mX7xnWqy(40410));
            deleteMenuItem.Click += new System.EventHandler(OpenSelectedUrls);

            itemMenuSeparator1.Name = StringTable.StringResources2.N1mX7xnWqy(40434);
            resources.ApplyResources(itemMenuSeparator1, StringTable.StringResources2.N1mX7xnWqy(40474));

            invertSelectionMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { sortAscendingMenuItem, sortMenuItem, exportMenuItem, downloadSelectedMenuItem, downloadAllMenuItem });
            invertSelectionMenuItem.Name = StringTable.StringResources2.N1mX7xnWqy(40514);
            resources.ApplyResources(invertSelectionMenuItem, StringTable.StringResources2.N1mX7xnWqy(40536));
            invertSelectionMenuItem.DropDownOpening += new System.EventHandler(OnDropDownOpening);

            sortAscendingMenuItem.Name = StringTable.StringResources2.N1mX7xnWqy(40558);
            resources.ApplyResources(sortAscendingMenuItem, StringTable.StringResources2.N1mX7xnWqy(40598));
            sortAscendingMenuItem.Click += new System.EventHandler(OnSortByIdClick);

            sortMenuItem.Name = StringTable.StringResources2.N1mX7xnWqy(40638);
            resources.ApplyResources(sortMenuItem, StringTable.StringResources2.N1mX7xnWqy(40680));
            sortMenuItem.Click += new System.EventHandler(OnSortByTitleClick);

            exportMenuItem.Name = StringTable.StringResources2.N1mX7xnWqy(40722);
            resources.ApplyResources(exportMenuItem, StringTable.StringResources2.N1mX7xnWqy(40770));
            exportMenuItem.Click += new System.EventHandler(OnSortByDurationClick);

            downloadSelectedMenuItem.Name = StringTable.StringResources2.N1mX7xnWqy(40818);
            resources.ApplyResources(downloadSelectedMenuItem, StringTable.StringResources2.N1mX7xnWqy(40858));
            downloadSelectedMenuItem.Click += new System.EventHandler(OnSortBySizeClick);

            downloadAllMenuItem.Name = StringTable.StringResources2.N1mX7xnWqy(40898);
            resources.ApplyResources(downloadAllMenuItem, StringTable.StringResources2.N1mX7xnWqy(40938));
            downloadAllMenuItem.Click += new System.EventHandler(OnSortByUploadDateClick);

            listMenuSeparator1.Name = StringTable.StringResources2.N1mX7xnWqy(40978);
            resources.ApplyResources(listMenuSeparator1, StringTable.StringResources2.N1mX7xnWqy(41026));

            menuPauseDownload.Name = StringTable.StringResources2.N1mX7xnWqy(41074);
            resources.ApplyResources(menuPauseDownload, StringTable.StringResources2.N1mX7xnWqy(41092));
            menuPauseDownload.Click += new System.EventHandler(JumpToCurrentItem);

            trayMenuSeparator.Name = StringTable.StringResources2.N1mX7xnWqy(41110);
            resources.ApplyResources(trayMenuSeparator, StringTable.StringResources2.N1mX7xnWqy(41152));

            menuRename.Name = StringTable.StringResources2.N1mX7xnWqy(41194);
            resources.ApplyResources(menuRename, StringTable.StringResources2.N1mX7xnWqy(41224));
            menuRename.Click += new System.EventHandler(InvokeUrlHandlerForItems);

            menuOpenUrl.Name = StringTable.StringResources2.N1mX7xnWqy(41254);
            resources.ApplyResources(menuOpenUrl, StringTable.StringResources2.N1mX7xnWqy(41304));
            menuOpenUrl.Click += new System.EventHandler(ProcessFailedItemUrls);

            resources.ApplyResources(copyLinkMenuItem, StringTable.StringResources2.N1mX7xnWqy(41354));
            copyLinkMenuItem.Name = StringTable.StringResources2.N1mX7xnWqy(41376);
            copyLinkMenuItem.Click += new System.EventHandler(RemoveSelectedItems);

            resources.ApplyResources(copyTitleMenuItem, StringTable.StringResources2.N1mX7xnWqy(41398));
            copyTitleMenuItem.Name = StringTable.StringResources2.N1mX7xnWqy(41426);
            copyTitleMenuItem.Click += new System.EventHandler(RemoveAllItems);

            itemMenuSeparator2.Name = StringTable.StringResources2.N1mX7xnWqy(41454);
            resources.ApplyResources(itemMenuSeparator2, StringTable.StringResources2.N1mX7xnWqy(41502));

            openLocationMenuItem.Name = StringTable.StringResources2.N1mX7xnWqy(41550);
            resources.ApplyResources(openLocationMenuItem, StringTable.StringResources2.N1mX7xnWqy(41580));
            openLocationMenuItem.Click += new System.EventHandler(OpenFirstItemLocation);

            itemMenuSeparator3.Name = StringTable.StringResources2.N1mX7xnWqy(41610);
            resources.ApplyResources(itemMenuSeparator3, StringTable.StringResources2.N1mX7xnWqy(41654));

            helpMenuItem.Name = StringTable.StringResources2.N1mX7xnWqy(41698);
            resources.ApplyResources(helpMenuItem, StringTable.StringResources2.N1mX7xnWqy(41738));
            helpMenuItem.Click += new System.EventHandler(ExportUrlList);

            helpMenuSeparator.Name = StringTable.StringResources2.N1mX7xnWqy(41778);
            resources.ApplyResources(helpMenuSeparator, StringTable.StringResources2.N1mX7xnWqy(41814));

            listViewMenuItem.Name = StringTable.StringResources2.N1mX7xnWqy(41850);
            resources.ApplyResources(listViewMenuItem, StringTable.StringResources2.N1mX7xnWqy(41868));
            listViewMenuItem.Click += new System.EventHandler(RaiseTagsClick);

            viewMenuSeparator2.Name = StringTable.StringResources2.N1mX7xnWqy(41886);
            resources.ApplyResources(viewMenuSeparator2, StringTable.StringResources2.N1mX7xnWqy(41926));

            menuRetry.Name = StringTable.StringResources2.N1mX7xnWqy(41966);
            resources.ApplyResources(menuRetry, StringTable.StringResources2.N1mX7xnWqy(41994));
            menuRetry.Click += new System.EventHandler(OnSelectAllButtonClick);

            menuCopyTitle.Name = StringTable.StringResources2.N1mX7xnWqy(42022);
            resources.ApplyResources(menuCopyTitle, StringTable.StringResources2.N1mX7xnWqy(42060));
            menuCopyTitle.Click += new System.EventHandler(CheckAllListItems);

            largeIconsMenuItem.Name = StringTable.StringResources2.N1mX7xnWqy(42098);
            resources.ApplyResources(largeIconsMenuItem, StringTable.StringResources2.N1mX7xnWqy(42146));
            largeIconsMenuItem.Click += new System.EventHandler(SaveCheckedSubItems);

            menuOpenFile.Name = StringTable.StringResources2.N1mX7xnWqy(42194);
            resources.ApplyResources(menuOpenFile, StringTable.StringResources2.N1mX7xnWqy(42224));
            menuOpenFile.Click += new System.EventHandler(OnDeselectAllButtonClick);

            listMenuSeparator2.Name = StringTable.StringResources2.N1mX7xnWqy(42254);
            resources.ApplyResources(listMenuSeparator2, StringTable.StringResources2.N1mX7xnWqy(42298));

            menuMoveUp.Name = StringTable.StringResources2.N1mX7xnWqy(42342);
            resources.ApplyResources(menuMoveUp, StringTable.StringResources2.N1mX7xnWqy(42386));
            menuMoveUp.Click += new System.EventHandler(OnSelectSelectedClick);

            menuMoveDown.Name = StringTable.StringResources2.N1mX7xnWqy(42430);
            resources.ApplyResources(menuMoveDown, StringTable.StringResources2.N1mX7xnWqy(42478));
            menuMoveDown.Click += new System.EventHandler(OnDeselectSelectedClick);

            viewMenuSeparator1.Name = StringTable.StringResources2.N1mX7xnWqy(42526);
            resources.ApplyResources(viewMenuSeparator1, StringTable.StringResources2.N1mX7xnWqy(42584));

            menuPreview.Name = StringTable.StringResources2.N1mX7xnWqy(42642);
            resources.ApplyResources(menuPreview, StringTable.StringResources2.N1mX7xnWqy(42682));
            menuPreview.Click += new System.EventHandler(ToggleSelectedItems);

            refreshTimer.Tick += new System.EventHandler(OnFormLoad);

            contextMenu.Name = StringTable.StringResources2.N1mX7xnWqy(42722);
            resources.ApplyResources(contextMenu, StringTable.StringResources2.N1mX7xnWqy(42754));
            contextMenu.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(OnMenuDropDownClosing);

            exportFileDialog.DefaultExt = StringTable.StringResources2.N1mX7xnWqy(42786);

            resources.ApplyResources(selectAllCheckBox, StringTable.StringResources2.N1mX7xnWqy(42796));
            selectAllCheckBox.Name = StringTable.StringResources2.N1mX7xnWqy(42824);
            selectAllCheckBox.UseVisualStyleBackColor = true;
            selectAllCheckBox.Click += new System.EventHandler(OnAutoStartCheckedChanged);

            resources.ApplyResources(infoLabel, StringTable.StringResources2.N1mX7xnWqy(42852));
            infoLabel.Name = StringTable.StringResources2.N1mX7xnWqy(42886);

            resources.ApplyResources(footerLabel, StringTable.StringResources2.N1mX7xnWqy(42920));
            footerLabel.BackColor = System.Drawing.Color.FromArgb(211, 211, 212);
            footerLabel.Name = StringTable.StringResources2.N1mX7xnWqy(42952);

            resources.ApplyResources(closeButton, StringTable.StringResources2.N1mX7xnWqy(42984));
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = StringTable.StringResources2.N1mX7xnWqy(43004);
            closeButton.UseVisualStyleBackColor = true;
            closeButton.Click += new System.EventHandler(OnOkClicked);

            resources.ApplyResources(playlistView, StringTable.StringResources2.N1mX7xnWqy(43024));
            playlistView.BackColor = System.Drawing.Color.White;
            playlistView.Blind = false;
            playlistView.CheckingMode = true;
            playlistView.ContextMenuStrip = itemContextMenu;
            playlistView.DisplayProgressInStatus = true;
            playlistView.ForeColor = System.Drawing.Color.Black;
            playlistView.HistoryMode = false;
            playlistView.ItemBackgroundImage = (System.Drawing.Image)resources.GetObject(StringTable.StringResources2.N1mX7xnWqy(43046));
            playlistView.Name = StringTable.StringResources2.N1mX7xnWqy(43108);
            playlistView.Position = 0f;
            playlistView.RefreshUpdateOnItemCountChanged = true;
            playlistView.TabStop = false;
            playlistView.RowAction += new System.EventHandler<AlnoZa.Controls.Dl2View.RowActionEventArgs>(OnRowAction);

            resources.ApplyResources(searchBox, StringTable.StringResources2.N1mX7xnWqy(43130));
            searchBox.BackColor = System.Drawing.Color.White;
            searchBox.Name = StringTable.StringResources2.N1mX7xnWqy(43152);

            resources.ApplyResources(itemListView, StringTable.StringResources2.N1mX7xnWqy(43174));
            itemListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            itemListView.CheckBoxes = true;
            itemListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { nameColumn, sizeColumn, dateColumn, statusColumn });
            itemListView.ContextMenuStrip = itemContextMenu;
            itemListView.DrawBackgroundImage = true;
            itemListView.FullRowSelect = true;
            itemListView.Name = StringTable.StringResources2.N1mX7xnWqy(43194);
            itemListView.UseCompatibleStateImageBehavior = false;
            itemListView.View = System.Windows.Forms.View.Details;
            itemListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(OnColumnClick);
            itemListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(OnItemCheck);

            resources.ApplyResources(nameColumn, StringTable.StringResources2.N1mX7xnWqy(43214));
            resources.ApplyResources(sizeColumn, StringTable.StringResources2.N1mX7xnWqy(43240));
            resources.ApplyResources(dateColumn, StringTable.StringResources2.N1mX7xnWqy(43272));
            resources.ApplyResources(statusColumn, StringTable.StringResources2.N1mX7xnWqy(43296));

            AcceptButton = closeButton;
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            CancelButton = closeButton;
            resources.ApplyResources(this, StringTable.StringResources2.N1mX7xnWqy(43324));
            Controls.Add(itemListView);
            Controls.Add(searchBox);
            Controls.Add(selectAllCheckBox);
            Controls.Add(infoLabel);
            Controls.Add(footerLabel);
            Controls.Add(closeButton);
            Controls.Add(playlistView);
            Name = StringTable.StringResources2.N1mX7xnWqy(43338);
            ShowInTaskbar = false;
            Activated += new System.EventHandler(OnActivated);
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(DetachItemHandlers);
            Shown += new System.EventHandler(OnPlaylistShown);
            Resize += new System.EventHandler(OnPlaylistResize);
            itemContextMenu.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
