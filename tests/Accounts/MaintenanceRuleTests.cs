/*
 * Counts the two maintenance events while feeding MaintenanceManager.CheckMaintenance a sequence
 * of product statuses directly, with no server involved.
 */
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Services;
using Belvevik.Tests.Start;
using Xunit;

namespace Belvevik.Tests.AccountJobs
{
    // The maintenance rule that the client computes from the polled product status: only a change is reported, the end only after a start.
    public class MaintenanceRuleTests
    {
        static string Product(int status)
        {
            // Only the status differs between calls; the asserts below show 0 is read as
            // maintenance and 1 as running.
            return "{\"product\":{\"code\":\"kotr\",\"default_instance_id\":1,\"name\":\"kotr\",\"product_id\":1,\"status\":" + status + ",\"message\":\"\"}}";
        }

        [Fact]
        public void OnlyTheStartAndTheEndOfMaintenanceAreReported()
        {
            Game.NewProgram();
            int entered = 0, exited = 0;
            GameEvents.VoidEvent enter = () => entered++, exit = () => exited++;
            GameEvents.OnMaintenanceModeEntered += enter;
            GameEvents.OnMaintenanceModeExited += exit;
            try
            {
                MaintenanceManager manager = new MaintenanceManager();
                // A running status first raises nothing, as no maintenance was entered yet.
                manager.CheckMaintenance(Product(1));
                Assert.Equal((0, 0), (entered, exited));
                manager.CheckMaintenance(Product(0));
                // The repeated 0 shows an unchanged status raises nothing again.
                manager.CheckMaintenance(Product(0));
                Assert.Equal((1, 0), (entered, exited));
                manager.CheckMaintenance(Product(1));
                manager.CheckMaintenance(Product(1));
                Assert.Equal((1, 1), (entered, exited));
            }
            finally
            {
                // The events are static, so the handlers are removed even when an assert fails,
                // keeping these counters out of later tests.
                GameEvents.OnMaintenanceModeEntered -= enter;
                GameEvents.OnMaintenanceModeExited -= exit;
            }
        }
    }
}
