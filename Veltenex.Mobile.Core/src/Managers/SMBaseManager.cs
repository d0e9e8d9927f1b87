using Mobile.Core.Bus;
using Mobile.Core.DL;
using Mobile.Core.Utilities;
using TinyIoC;

namespace Veltenex.Mobile.Core.Managers;

/// <summary>
/// Base of the app's managers: takes the database, bus and logger from the container and fills the
/// subclass's [Inject] properties, so they are usable from the subclass constructor on.
/// </summary>
public abstract class SMBaseManager
{
    protected DatabaseProxy DbProxy { get; set; }

    protected BusManager BusManager { get; set; }

    protected ILogger Logger { get; set; }

    protected SMBaseManager()
    {
        var container = TinyIoCContainer.Current;
        DbProxy = container.Resolve<DatabaseProxy>();
        BusManager = container.Resolve<BusManager>();
        Logger = container.Resolve<ILogger>();
        container.BuildUp(this);
    }
}
