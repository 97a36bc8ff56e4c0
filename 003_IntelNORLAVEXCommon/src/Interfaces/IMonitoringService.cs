/*
 * Contract with one method, ReportFeature, which takes a feature name string.
 */
namespace Intel.NORLAVEX.Common.Interfaces
{
    public interface IMonitoringService
    {
        void ReportFeature(string feature);
    }
}
