using AlnoZa.AppFx;

namespace AlnoZa.AppFxApi
{
    /// <summary>The windows of a program that change language with it.</summary>
    public interface ILocalizedFormList
    {
        void Add(LocalizableForm form);
    }
}
