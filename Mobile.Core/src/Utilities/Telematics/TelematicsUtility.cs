/*
 * Creates and empties the three local tables TelematicsProcessor uses: queued positions, the saved
 * odometer and the persisted processing state.
 */
using Mobile.Core.DL;
using System.Threading.Tasks;

namespace Mobile.Core.Utilities.Telematics
{
    public static class TelematicsUtility
    {
        public static void CreateTelematicsTables(DatabaseProxy DbProxy)
        {
            DbProxy.CreateTable<TelematicsPosition>();
            DbProxy.CreateTable<TelematicsVirtualOdometer>();
            DbProxy.CreateTable<TelematicsLastPositionProcessed>();
        }

        /// <summary>
        /// Each table is cleared only when CheckTableExist finds it by its type name, so this can
        /// run even if CreateTelematicsTables never has.
        /// </summary>
        public async static Task CleanUpTablesIfDifferentUserAsync(DatabaseProxy DbProxy)
        {
            if (DbProxy.CheckTableExist(nameof(TelematicsPosition)))
                await DbProxy.DeleteAllAsync<TelematicsPosition>();

            if (DbProxy.CheckTableExist(nameof(TelematicsVirtualOdometer)))
                await DbProxy.DeleteAllAsync<TelematicsVirtualOdometer>();

            if (DbProxy.CheckTableExist(nameof(TelematicsLastPositionProcessed)))
                await DbProxy.DeleteAllAsync<TelematicsLastPositionProcessed>();
        }
    }
}
