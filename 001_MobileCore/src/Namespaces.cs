// Namespaces that files of this project import but that hold no type (nothing is used from them).
namespace Mobile.Core.Extensions { }
namespace Mobile.Core.Exceptions { }
namespace Mobile.Core.Utilities.Logging { }
namespace Mobile.Core.Utilities.Storage { }
namespace Mobile.Core.Utilities.CorePermissionService.Handlers { }
