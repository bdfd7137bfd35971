namespace AlnoZa.Controls
{
    /// <summary>
    /// What the user did on a row of a Dl2View (Dl2View.RowActionEventArgs.ActionType).
    /// </summary>
    public enum ListItemActionType
    {
        DoubleClick,
        DoubleClickCtrl,
        CheckClicked,
        TitleChanged,
        StartButtonClicked,
        PauseButtonClicked,
        StopButtonClicked,
        FormatButtonClicked,
        PlayButtonClicked,
        OutputFolderButtonClicked,
        LearnMoreButtonClicked,
        CancelOpeningClick,
        RemoveButtonClicked
    }
}
