// Stand-in for Unity Gaming Services Analytics: nothing is sent from here, so Flush has nothing to do.
namespace Unity.Services.Analytics
{
    public interface IAnalyticsService
    {
        void Flush();
    }

    public static class AnalyticsService
    {
        static readonly LocalAnalytics _instance = new LocalAnalytics();
        public static IAnalyticsService Instance => _instance;
    }

    sealed class LocalAnalytics : IAnalyticsService
    {
        public void Flush() { }
    }
}
