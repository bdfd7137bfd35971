using System.Drawing;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// A window that shows a worker's progress; its members may be called from the worker's
    /// thread.
    /// </summary>
    public interface IProgress
    {
        /// <summary>True once the window is shown and can take progress.</summary>
        bool Ready { get; }

        ProgressDisplayMode DisplayMode { get; set; }

        /// <summary>Progress of the current step, in percent.</summary>
        void SetProgress(double percent);

        /// <summary>Progress of the whole job, in percent.</summary>
        void SetTotalProgress(int percent);

        void AddProcessString(ProcessingString line, bool replaceLast);

        void AddProcessString(string text);

        void RemoveLastProcessString();

        Color GetColor(ProgressColorKind kind);

        /// <summary>Hides the window and empties it.</summary>
        void HideAndClear();
    }
}
