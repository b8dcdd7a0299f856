// Namespaces that files of the game name in a `using` but whose types are no longer part of the project
// (MapsView: LibDrawing; the popover view controllers: VTResources; ErrorView and AccountView:
// ZensaLin.FishHospitals.IO; AccountViewVisualOnly: ZensaLin.FishHospitals.Controllers; ViewAlertProximalBehaviour
// and ViewTubsBehaviour: URL). Nothing in them is used; declaring them lets those usings stand as written.
namespace LibDrawing { }
namespace URL { }
namespace VTResources { }
namespace ZensaLin.FishHospitals.Controllers { }
namespace ZensaLin.FishHospitals.IO { }
// ViewFactory: DraleVik.Maps, DraleVik.Miniatures; ScenariosViewController: DraleVik.Session.
namespace DraleVik.Maps { }
namespace DraleVik.Miniatures { }
namespace DraleVik.Session { }
// AssetCollections: ZalraDor.Async; the fog-of-war models: ZalraDor.Models; ModelFactory: VTS, VTMB,
// BraleTra.VirtualTabletop.Helpers; MapUtils: Extensions; the asset and scenario collections: DraleVik.UI.
namespace ZalraDor.Async { }
namespace ZalraDor.Models { }
namespace VTS { }
namespace VTMB { }
namespace BraleTra.VirtualTabletop.Helpers { }
namespace Extensions { }
namespace DraleVik.UI { }
