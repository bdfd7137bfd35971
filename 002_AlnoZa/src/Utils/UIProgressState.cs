namespace AlnoZa.Utils
{
    /// <summary>What the progress shown outside the window (the taskbar button) is in.</summary>
    public enum UIProgressState { NoProgress, Paused }
}
