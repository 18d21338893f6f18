/*
 * Null-object analytics event: AddParam ignores its arguments and returns the same instance, and
 * NullEvent creates one shared private subclass instance on first access.
 */
namespace peltavik
{
    public abstract class AnalyticsEvent
    {
        #region NullEvent
        private sealed class AnalyticsEventNull : AnalyticsEvent {}
        private static AnalyticsEventNull _NullEvent;
        #endregion
        protected AnalyticsEvent(){}
        public AnalyticsEvent AddParam(string Key, string Value){return this;}
        public static AnalyticsEvent NullEvent
        {
            get
            {
                return _NullEvent??(_NullEvent = new AnalyticsEventNull());
            }
        }
    }
}
