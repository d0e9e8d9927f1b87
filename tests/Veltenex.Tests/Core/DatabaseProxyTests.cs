/*
 * Saves an entity with a child object through DatabaseProxy into a SQLite file in a temporary
 * folder. It then reads the entity back through a second proxy on the same paths. This checks that
 * the file exists and that the child's fields come back whole.
 */
using System.Reflection;
using Mobile.Core.DL;
using Mobile.Core.Utilities;
using Mobile.Core.Utilities.Telematics;
using Xunit;

namespace Veltenex.Tests.Core;

public class DatabaseProxyTests
{
    /// <summary>Paths under one temporary folder; DatabaseProxy only asks for absolute paths.</summary>
    public class TempPaths : DispatchProxy
    {
        /// <summary>
        /// Set right after Create, before the proxy is given to DatabaseProxy.
        /// </summary>
        public string Root;

        /// <summary>
        /// args[1] is the relative path passed to GetAbsolutePath; any other IPathUtility call
        /// throws, so an unexpected use fails the test.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) => method.Name == nameof(IPathUtility.GetAbsolutePath)
            ? Path.Combine(Root, (string)args[1])
            : throw new NotSupportedException(method.Name);
    }

    [Fact]
    public async Task Stores_an_entity_in_a_sqlite_file_and_reads_its_text_blobs_back_whole()
    {
        var paths = DispatchProxy.Create<IPathUtility, TempPaths>();
        ((TempPaths)(object)paths).Root = Directory.CreateTempSubdirectory().FullName;
        var proxy = new DatabaseProxy(paths);
        await proxy.CreateTablesAsync([typeof(TelematicsLastPositionProcessed)]);
        var position = new TelematicsPosition { Latitude = 52.5, Longitude = 13.4, Speed = 30, Timestamp = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc), StopTime = null };

        await proxy.SaveWithChildrenAsync(new TelematicsLastPositionProcessed { TotalDistanceTraveled = 12.5, LastPosition = position });
        // A new proxy means the data must come from the file and not from the first proxy's
        // memory.
        var stored = await new DatabaseProxy(paths).FirstOrDefaultWithChildrenAsync<TelematicsLastPositionProcessed>();

        Assert.True(File.Exists(proxy.DatabasePath));
        Assert.Equal(12.5, stored.TotalDistanceTraveled);
        Assert.Equal((position.Id, 52.5, 13.4, 30, position.Timestamp), (stored.LastPosition.Id, stored.LastPosition.Latitude, stored.LastPosition.Longitude, stored.LastPosition.Speed, stored.LastPosition.Timestamp));
        // The null StopStartPosition must stay null after the round trip.
        Assert.Null(stored.StopStartPosition);
    }
}
