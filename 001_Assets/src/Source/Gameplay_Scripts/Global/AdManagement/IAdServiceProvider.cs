namespace Our
{
    using System;

    public interface IAdServiceProvider
    {
        void Initialize();

        void Show(string adType);

        void Show(string adType, Action<DisplayAdResult> OnAdFinished);

        bool IsShowing { get; }

        bool IsSupported { get; }

        bool IsReady(string adType);
    }
}
